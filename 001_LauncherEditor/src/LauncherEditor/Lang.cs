// The Translator the editor's files name is this Lang table.
global using Translator = LauncherEditor.Lang;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Sockets;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

using WpfMediaElement = System.Windows.Controls.MediaElement;
using Brushes = System.Windows.Media.Brushes;
using Brush = System.Windows.Media.Brush;
using LinearGradientBrush = System.Windows.Media.LinearGradientBrush;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using FontFamily = System.Windows.Media.FontFamily;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;
using TextBox = System.Windows.Controls.TextBox;
using TextAlignment = System.Windows.TextAlignment;
using Orientation = System.Windows.Controls.Orientation;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using RenderTargetBitmap = System.Windows.Media.Imaging.RenderTargetBitmap;

namespace LauncherEditor
{
    /// <summary>
    /// Holds a fixed in-memory table that maps text keys to three display strings and returns the
    /// one for a chosen editor language, so editor code can show labels, messages, file-dialog
    /// filters and format templates in English, Vietnamese or Chinese. One shared instance owns a
    /// dictionary filled by a collection initializer when the instance is built, and no shown
    /// method writes to it afterwards, so lookups only read. Translate, A and GetText all forward
    /// to T, which does the single lookup. Beside the lookup, a chain of static helpers runs from
    /// RepairMojibake through LooksLikeMojibake and GetWindows1252Bytes to GetWindows1252Byte,
    /// turning each character back into one byte and reading those bytes as UTF-8.
    /// </summary>
    public sealed class Lang
    {
        /// <summary>
        /// The type's static initializer creates this instance before Instance is first read, and
        /// Shared hands out the same object. The class declares no constructor, so the compiler's
        /// public parameterless one remains. Any other new Lang() builds its own separate
        /// dictionary with the same contents rather than sharing this one.
        /// </summary>
        public static Lang Instance { get; } = new Lang();
        /// <summary>
        /// The dictionary uses the default string comparer, which is ordinal and case-sensitive, so
        /// "save" and "Save" are separate entries, as are "close" and "Close", and "SAVE" matches
        /// neither. Because entries are set through the indexer rather than Add, a key written
        /// twice would keep its later value without an error. By their content, slot 0 holds
        /// English, slot 1 Vietnamese and slot 2 Chinese. A new key needs all three slots in that
        /// order, because T reads them by position.
        /// </summary>
        private readonly Dictionary<string, string[]> _texts = new()
        {
            ["SelectServerRequiredDefaultMessage"] = ["Please select a server.", "Vui lòng chọn máy chủ.", "请选择服务器。"],
            ["UpdateConfigCreateDesktopShortcut"] = ["Create Desktop shortcut when opening Launcher", "Tạo lối tắt Desktop khi mở Launcher", "打开 Launcher 时创建桌面快捷方式"],
            ["UpdateConfigDesktopShortcutNamePlaceholder"] = ["Desktop shortcut name", "Tên Launcher ngoài Desktop", "桌面快捷方式名称"],
            ["UpdateConfigDesktopShortcutPromptMessage"] = ["Desktop shortcut confirmation message", "Thông báo xác nhận tạo lối tắt Desktop", "创建桌面快捷方式确认提示"],
            ["UpdateConfigDesktopShortcutPromptMessagePlaceholder"] = ["Message shown before creating the Desktop shortcut", "Nội dung hiển thị trước khi tạo lối tắt Desktop", "创建桌面快捷方式前显示的提示"],
            ["UpdateConfigDesktopShortcutDontAskAgainPlaceholder"] = ["Don't ask again checkbox text", "Nội dung checkbox không hỏi lại", "不再询问复选框文字"],
            ["UpdateConfigDesktopShortcutYesButtonPlaceholder"] = ["Agree button text", "Nút Đồng Ý", "同意按钮文字"],
            ["UpdateConfigDesktopShortcutNoButtonPlaceholder"] = ["Cancel button text", "Nút Hủy", "取消按钮文字"],
            ["DesktopShortcutPromptDefaultMessage"] = ["Do you want to create a Desktop shortcut for this Launcher?", "Bạn có muốn tạo lối tắt Launcher ngoài Desktop không?", "是否为此 Launcher 创建桌面快捷方式？"],
            ["DesktopShortcutDontAskAgainDefaultText"] = ["Don't ask again", "Không hỏi lại", "不再询问"],
            ["DesktopShortcutYesDefaultText"] = ["Yes", "Đồng Ý", "同意"],
            ["DesktopShortcutNoDefaultText"] = ["No", "Hủy", "取消"],
            ["ButtonTypeInput"] = ["Input", "Input", "Input"],
            ["ButtonColorModeTransparent"] = ["No Color", "Không Màu", "No Color"],
            ["ButtonBackgroundColor1"] = ["Background 1", "Màu nền 1", "Background 1"],
            ["ButtonBackgroundColor2"] = ["Background 2", "Màu nền 2", "Background 2"],
            ["TextEffect"] = ["Effect", "Hiệu ứng", "效果"],
            ["TextEffectColor"] = ["Effect Color", "Màu hiệu ứng", "效果颜色"],
            ["TextEffectNone"] = ["None", "Không", "无"],
            ["TextEffectOutline"] = ["Outline", "Viền", "描边"],
            ["TextEffectNeon"] = ["Neon", "Neon", "霓虹"],
            ["TextEffectShadow"] = ["Shadow", "Đổ bóng", "阴影"],
            ["TextEffectThreeD"] = ["3D", "3D", "3D"],
            ["TextEffectGlitch"] = ["Glitch", "Nhiễu", "故障"],
            ["TextEffectBubble"] = ["Bubble", "Bóng rỗng", "气泡"],

            ["AppTitle"] = ["Launcher UI Editor", "Trình Chỉnh Sửa Launcher", "启动器编辑器"],
            ["StartupTitle"] = ["Launcher Editor", "Trình Chỉnh Sửa Launcher", "启动器编辑器"],
            ["WrongToolVersionTitle"] = ["Wrong tool version", "Sai phiên bản công cụ", "工具版本错误"],
            ["WrongToolVersionMessage"] = [
                "This tool is not for the version opened by SOLRAVIK.exe.\n\nExpected Publisher: {0}\nExpected Season: {1}\nExpected SeasonId: {2}\n\nReceived Publisher: {3}\nReceived Season: {4}\nReceived SeasonId: {5}\n\nPlease open the correct tool folder for this version.",
                "Công cụ này không đúng phiên bản SOLRAVIK.exe đang mở.\n\nPublisher yêu cầu: {0}\nSeason yêu cầu: {1}\nSeasonId yêu cầu: {2}\n\nPublisher nhận được: {3}\nSeason nhận được: {4}\nSeasonId nhận được: {5}\n\nHãy mở đúng thư mục công cụ của phiên bản này.",
                "此工具不属于 SOLRAVIK.exe 打开的版本。\n\n需要 Publisher: {0}\n需要 Season: {1}\n需要 SeasonId: {2}\n\n收到 Publisher: {3}\n收到 Season: {4}\n收到 SeasonId: {5}\n\n请打开此版本对应的工具文件夹。"
            ],
            ["StartupSubtitle"] = ["Select language before opening the tool.", "Chọn ngôn ngữ trước khi mở công cụ.", "打开工具前请选择语言。"],
            ["Server"] = ["Server", "Máy chủ", "服务器"],
            ["Language"] = ["Language", "Ngôn ngữ", "语言"],
            ["VietnamServer"] = ["Vietnam Server", "Máy chủ Việt Nam", "越南服务器"],
            ["ChinaServer"] = ["China Server", "Máy chủ Trung Quốc", "中国服务器"],
            ["InternationalServer"] = ["International Server", "Máy chủ Quốc Tế", "国际服务器"],
            ["Confirm"] = ["Confirm", "Đồng ý", "确认"],
            ["Cancel"] = ["Cancel", "Hủy", "取消"],
            ["Home"] = ["Home", "Trang Chủ", "主页"],
            ["Properties"] = ["Properties", "Thuộc Tính", "属性"],
            ["LauncherPreview"] = ["Launcher Preview", "Xem Trước Launcher", "启动器预览"],
            ["AddFile"] = ["Add File", "Thêm File", "添加文件"],
            ["AddFolder"] = ["Add Folder", "Thêm Thư Mục", "添加文件夹"],
            ["AddBackground"] = ["Add Background", "Thêm Nền", "添加背景"],
            ["AddLogo"] = ["Add Logo", "Thêm Logo", "添加标志"],
            ["AddImage"] = ["Add Image", "Thêm Ảnh", "添加图片"],
            ["AddText"] = ["Add Text", "Thêm Chữ", "添加文字"],
            ["AddButton"] = ["Add Button", "Thêm Nút", "添加按钮"],
            ["AddProgress"] = ["Add Progress", "Thêm Tiến Trình", "添加进度条"],
            ["AddVideo"] = ["Add Video", "Thêm Video", "添加视频"],
            ["AddGif"] = ["Add GIF", "Thêm GIF", "添加 GIF"],
            ["Export"] = ["Export", "Xuất", "导出"],
            ["File"] = ["File", "Tệp", "文件"],
            ["New"] = ["New", "Tạo Mới", "新建"],
            ["Open"] = ["Open", "Mở", "打开"],
            ["Save"] = ["Save", "Lưu", "保存"],
            ["SaveAs"] = ["Save As", "Lưu Thành", "另存为"],
            ["QuickSave"] = ["Quick Save", "Lưu Nhanh", "快速保存"],
            ["Exit"] = ["Exit", "Thoát", "退出"],
            ["Edit"] = ["Edit", "Chỉnh Sửa", "编辑"],
            ["View"] = ["View", "Hiển Thị", "视图"],
            ["Help"] = ["Help", "Trợ Giúp", "帮助"],
            ["DeleteSelected"] = ["Delete Selected", "Xóa Đối Tượng", "删除所选"],
            ["SelectImage"] = ["Select image path", "Chọn đường dẫn ảnh", "选择图片路径"],
            ["Browse"] = ["Browse", "Chọn", "浏览"],
            ["Uploading"] = ["Uploading...", "Đang upload...", "正在上传..."],
            ["HelpReadMore"] = ["Read more", "Xem thêm", "查看更多"],
            ["HelpCollapse"] = ["Collapse", "Thu gọn", "收起"],
            ["Choose"] = ["Choose", "Chọn", "选择"],
            ["ApplyChanges"] = ["Apply Changes", "Áp Dụng", "应用更改"],
            ["Undo"] = ["Undo", "Quay Lại", "撤销"],
            ["Redo"] = ["Redo", "Tiến Lên", "重做"],
            ["ShowGrid"] = ["Show Grid", "Hiện Lưới", "显示网格"],
            ["ShowSizeOverlay"] = ["Show Size", "Hiện Kích Thước", "显示尺寸"],
            ["ToggleRealCanvasMode"] = ["True Launcher Size", "Kích thước thật Launcher", "真实启动器尺寸"],
            ["Zoom"] = ["Zoom", "Thu Phóng", "缩放"],
            ["Default"] = ["Default", "Mặc định", "默认"],
            ["ZoomDefaultTooltip"] = ["Reset zoom to 100%", "Đưa thu phóng về 100%", "将缩放重置为 100%"],
            ["EditLauncherPreview"] = ["Edit Launcher", "Chỉnh Sửa Launcher", "编辑启动器"],
            ["AssetLibrary"] = ["Asset Library", "Thư Mục Hiển Thị", "资源库"],
            ["EditorFooter"] = ["Copyright SOLRAVIK MU - Launcher Editor", "Bản quyền SOLRAVIK MU - Trình Chỉnh Sửa Launcher", "SOLRAVIK MU - 启动器编辑器 版权所有"],
            ["SelectedSizeFormat"] = ["W: {0:0.#} | H: {1:0.#}", "Rộng: {0:0.#} | Cao: {1:0.#}", "宽: {0:0.#} | 高: {1:0.#}"],
            ["CoordinateX"] = ["X", "X", "X"],
            ["CoordinateY"] = ["Y", "Y", "Y"],
            ["LanguageEnglish"] = ["English", "Tiếng Anh", "英语"],
            ["LanguageVietnamese"] = ["Vietnamese", "Tiếng Việt", "越南语"],
            ["LanguageChinese"] = ["Chinese", "中文", "中文"],
            ["Website"] = ["Website", "Website", "网站"],
            ["Url"] = ["URL", "URL", "URL"],
            ["Media"] = ["Media", "Media", "媒体"],
            ["MediaEffectsTitle"] = ["Media Effects", "Hiệu Ứng Media", "媒体效果"],
            ["FilePath"] = ["File", "Tệp", "文件"],
            ["MediaTypeImage"] = ["Image", "Ảnh", "图片"],
            ["MediaTypeGif"] = ["GIF", "GIF", "GIF"],
            ["MediaTypeVideo"] = ["MP4 Video", "Video MP4", "MP4 视频"],
            ["MediaMuted"] = ["Mute audio", "Tắt âm thanh", "静音"],
            ["MediaAutoPlay"] = ["Auto play", "Tự phát", "自动播放"],
            ["MediaLoop"] = ["Loop media", "Lặp media", "循环媒体"],
            ["MediaAutoDetectChroma"] = ["Auto chroma key", "Tự động khử nền", "自动抠像"],
            ["MediaOpacity"] = ["Media opacity", "Độ mờ media", "媒体透明度"],
            ["MediaEdgeFade"] = ["Edge fade", "Làm mờ viền", "边缘羽化"],
            ["MediaSpeed"] = ["Media speed", "Tốc độ media", "媒体速度"],
            ["MediaAutoDetectHint"] = ["Auto chroma key is enabled. Turn it off to adjust manually.", "Đang dùng tự động khử nền. Tắt chế độ này nếu muốn chỉnh tay.", "当前启用自动抠像。若需手动调整请关闭此模式。"],
            ["MediaChromaMode"] = ["Chroma mode", "Màu khử nền", "抠像模式"],
            ["MediaChromaNone"] = ["No chroma", "Không khử", "不抠像"],
            ["MediaChromaGreen"] = ["Green screen", "Khử xanh", "绿色抠像"],
            ["MediaChromaBlack"] = ["Black screen", "Khử đen", "黑色抠像"],
            ["MediaChromaCustom"] = ["Custom color", "Chọn màu", "自定义颜色"],
            ["MediaChromaColor"] = ["Chroma color", "Màu khử", "抠像颜色"],
            ["MediaChromaStrength"] = ["Chroma strength", "Cường độ khử nền", "抠像强度"],
            ["SelectVideo"] = ["Select video", "Chọn video", "选择视频"],
            ["SelectGif"] = ["Select GIF", "Chọn GIF", "选择 GIF"],
            ["SelectImageFile"] = ["Select image", "Chọn ảnh", "选择图片"],
            ["EditSettingsUi"] = ["Edit Settings UI", "Chỉnh sửa giao diện cài đặt", "编辑设置界面"],
            ["SettingsUi"] = ["Settings UI", "Giao diện cài đặt", "设置界面"],
            ["SettingsSurfaceHint"] = ["You are editing the standalone settings UI. The Settings button on the launcher will open this screen.", "Đang chỉnh giao diện cài đặt riêng. Nút Setting trên launcher sẽ gọi giao diện này.", "当前正在编辑独立设置界面。启动器上的设置按钮会打开此界面。"],
            ["BackToLauncher"] = ["Back to Launcher", "Quay về Launcher", "返回启动器"],
            ["LayerPanelTitle"] = ["Layer Library", "Thư Mục Hiển Thị", "图层列表"],
            ["LayerPanelEmpty"] = ["No PID layer yet.", "Chưa có PID nào.", "还没有 PID 图层。"],
            ["ExportFrame"] = ["Export Frame", "Khung xuất", "导出框"],
            ["LauncherFrame"] = ["Launcher frame", "Khung launcher", "启动器框架"],
            ["CreateOrUpdateFrame"] = ["Create / Update Frame", "Tạo / Cập nhật khung", "创建 / 更新框架"],
            ["LauncherWidth"] = ["Launcher width", "Chiều rộng launcher", "启动器宽度"],
            ["LauncherHeight"] = ["Launcher height", "Chiều cao launcher", "启动器高度"],
            ["ArtboardBorder"] = ["Artboard border", "Viền artboard", "画板边框"],
            ["BorderStyleNone"] = ["No border", "Không viền", "无边框"],
            ["BorderStyleSolid"] = ["Single color border", "Viền 1 màu", "单色边框"],
            ["BorderStyleGradient"] = ["Multi-color border", "Viền nhiều màu", "多色边框"],
            ["BorderThickness"] = ["Border thickness", "Độ dày viền", "边框粗细"],
            ["BorderPrimaryColor"] = ["Border color 1", "Màu viền 1", "边框颜色 1"],
            ["BorderSecondaryColor"] = ["Border color 2", "Màu viền 2", "边框颜色 2"],
            ["LauncherFrameHint"] = ["The launcher frame is only a fixed artboard. Add background images, GIFs, videos, and other objects separately, then drag them freely inside or beyond the frame to crop.", "Khung launcher chỉ là artboard cố định. Ảnh nền, GIF, video và các đối tượng khác phải thêm riêng rồi kéo thả tự do bên trong hoặc vượt ra ngoài khung để crop.", "启动器框架只是固定画板。背景图、GIF、视频和其他对象需要单独添加，然后可在框架内或超出框架自由拖放以实现裁切。"],
            ["OpenFolder"] = ["Open Folder", "Mở thư mục", "打开文件夹"],
            ["ProjectFileFilter"] = ["SOLRAVIK launcher project|*.solravik|All files|*.*", "SOLRAVIK launcher project|*.solravik|Tất cả file|*.*", "SOLRAVIK launcher project|*.solravik|所有文件|*.*"],
            ["SupportedAssetFilter"] = ["Supported files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp;*.mp4;*.mp3;*.wav;*.wma;*.aac;*.m4a|Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|Videos|*.mp4|Audio|*.mp3;*.wav;*.wma;*.aac;*.m4a|All files|*.*", "File hỗ trợ|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp;*.mp4;*.mp3;*.wav;*.wma;*.aac;*.m4a|Ảnh|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|Video|*.mp4|Âm thanh|*.mp3;*.wav;*.wma;*.aac;*.m4a|Tất cả file|*.*", "支持的文件|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp;*.mp4;*.mp3;*.wav;*.wma;*.aac;*.m4a|图片|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|视频|*.mp4|音频|*.mp3;*.wav;*.wma;*.aac;*.m4a|所有文件|*.*"],
            ["ImageFileFilter"] = ["Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|All files|*.*", "File ảnh|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|Tất cả file|*.*", "图片文件|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|所有文件|*.*"],
            ["AudioFileFilter"] = ["Audio files|*.mp3;*.wav;*.wma;*.aac;*.m4a|All files|*.*", "File âm thanh|*.mp3;*.wav;*.wma;*.aac;*.m4a|Tất cả file|*.*", "音频文件|*.mp3;*.wav;*.wma;*.aac;*.m4a|所有文件|*.*"],
            ["VideoFileFilter"] = ["Video files|*.mp4|All files|*.*", "File video|*.mp4|Tất cả file|*.*", "视频文件|*.mp4|所有文件|*.*"],
            ["GifFileFilter"] = ["GIF files|*.gif|All files|*.*", "File GIF|*.gif|Tất cả file|*.*", "GIF 文件|*.gif|所有文件|*.*"],
            ["ExecutableFileFilter"] = ["Executable files (*.exe)|*.exe|All files (*.*)|*.*", "File thực thi (*.exe)|*.exe|Tất cả file (*.*)|*.*", "可执行文件 (*.exe)|*.exe|所有文件 (*.*)|*.*"],
            ["IconFileFilter"] = ["Icon files (*.ico)|*.ico|All files (*.*)|*.*", "File icon (*.ico)|*.ico|Tất cả file (*.*)|*.*", "图标文件 (*.ico)|*.ico|所有文件 (*.*)|*.*"],
            ["TextFileFilter"] = ["Text files (*.txt)|*.txt|All files|*.*", "File văn bản (*.txt)|*.txt|Tất cả file|*.*", "文本文件 (*.txt)|*.txt|所有文件|*.*"],
            ["BringToFront"] = ["Bring To Front", "Đưa Lên Trên Cùng", "置于最前"],
            ["BringForward"] = ["Bring Forward", "Đưa Lên Trước", "上移一层"],
            ["SendBackward"] = ["Send Backward", "Đưa Xuống Sau", "下移一层"],
            ["SendToBack"] = ["Send To Back", "Đưa Xuống Dưới Cùng", "置于最后"],
            ["Width"] = ["Width", "Chiều Rộng", "宽度"],
            ["Height"] = ["Height", "Chiều Cao", "高度"],
            ["NoSelection"] = ["No selected object.", "Chưa chọn đối tượng.", "未选择对象。"],
            ["TextContent"] = ["Text Content", "Nội Dung Chữ", "文字内容"],
            ["FontSize"] = ["Font Size", "Cỡ Chữ", "字体大小"],
            ["Font"] = ["Font", "Phông Chữ", "字体"],
            ["FontStyle"] = ["Font Style", "Kiểu Chữ", "字体样式"],
            ["FontStyleRegular"] = ["Regular", "Thường", "常规"],
            ["FontStyleBold"] = ["Bold", "Đậm", "粗体"],
            ["FontStyleItalic"] = ["Italic", "Nghiêng", "斜体"],
            ["FontStyleBoldItalic"] = ["Bold Italic", "Đậm Nghiêng", "粗斜体"],
            ["TextColor"] = ["Text Color", "Màu Chữ", "文字颜色"],
            ["TextColorMode"] = ["Text Color Mode", "Kiểu Màu Chữ", "文字颜色模式"],
            ["TextColorSolid"] = ["Solid", "Màu Đơn", "纯色"],
            ["TextColorGradient"] = ["Gradient", "Đa Màu", "渐变"],
            ["TextGradientColor"] = ["Gradient Color", "Màu Chữ 2", "渐变颜色"],
            ["ButtonText"] = ["Button Text", "Chữ Trên Nút", "按钮文字"],
            ["ProgressColor"] = ["Progress Color", "Màu Tiến Trình", "进度颜色"],
            ["ProgressCreateNew"] = ["Create New Progress", "Tạo Mới Tiến Trình", "新建进度条"],
            ["ProgressListSection"] = ["Existing Progress Bars", "Các Thanh Tiến Trình Đã Tạo", "已有进度条"],
            ["ProgressListEmpty"] = ["No progress bar created yet.", "Chưa có thanh tiến trình nào.", "尚未创建进度条。"],
            ["ProgressKind"] = ["Progress Type", "Loại Tiến Trình", "进度类型"],
            ["ProgressKindFile"] = ["Per File Progress", "Phần Trăm Từng File", "单文件进度"],
            ["ProgressKindTotal"] = ["Total Update Progress", "Tổng Đã Cập Nhật", "总更新进度"],
            ["ProgressStyle"] = ["Progress Style", "Kiểu Thanh Tiến Trình", "进度条样式"],
            ["ProgressStyleColor"] = ["Color", "Màu Sắc", "颜色"],
            ["ProgressStyleImage"] = ["Image", "Hình Ảnh", "图片"],
            ["ProgressStyleEffect"] = ["Effect", "Hiệu Ứng", "效果"],
            ["ProgressColorMode"] = ["Color Mode", "Kiểu Màu", "颜色模式"],
            ["ProgressColorModeSolid"] = ["Solid Color", "Màu Đơn", "纯色"],
            ["ProgressColorModeGradient"] = ["Gradient", "Đa Màu", "渐变"],
            ["ProgressTrackColor"] = ["Track Color", "Màu Nền Thanh Tải", "轨道颜色"],
            ["ProgressFillColor"] = ["Fill Color", "Màu Tiến Trình", "填充颜色"],
            ["ProgressFillColorSecondary"] = ["Secondary Color", "Màu Phụ", "辅助颜色"],
            ["ProgressTrackImage"] = ["Track Image", "Ảnh Nền Thanh Tải", "轨道图片"],
            ["ProgressFillImage"] = ["Fill Image", "Ảnh Tiến Trình", "填充图片"],
            ["ProgressEffect"] = ["Effect", "Hiệu Ứng", "效果"],
            ["ProgressEffectColor"] = ["Effect Glow Color", "Màu Sáng Hiệu Ứng", "效果高亮色"],
            ["ProgressBorderColor"] = ["Border Color", "Màu Border", "边框颜色"],
            ["ProgressBorderThickness"] = ["Border Thickness", "Độ Dày Border", "边框厚度"],
            ["ProgressCornerRadius"] = ["Corner Radius", "Bo Góc", "圆角"],
            ["ProgressBarHeight"] = ["Bar Height", "Độ Cao Thanh Tải", "条高度"],
            ["ProgressTextPlacement"] = ["Text Position", "Vị Trí Text Và %", "文字位置"],
            ["ProgressTextPlacementInside"] = ["Inside", "Trong Thanh Tải", "条内"],
            ["ProgressTextPlacementOutside"] = ["Outside", "Bên Ngoài", "条外"],
            ["ProgressStatusTextAlignment"] = ["Status Text Alignment", "Căn Text Trạng Thái", "状态文本对齐"],
            ["ProgressPercentAlignment"] = ["Percent Alignment", "Căn Phần Trăm", "百分比对齐"],
            ["ProgressUpdateText"] = ["Update Text", "Text Khi Đang Cập Nhật", "更新时文本"],
            ["ProgressCompletedText"] = ["Completed Text", "Text Khi Đã Xong", "完成后文本"],
            ["ProgressShowPercent"] = ["Show Percent", "Hiện Phần Trăm", "显示百分比"],
            ["ProgressShowStatusText"] = ["Show Status Text", "Hiện Text Trạng Thái", "显示状态文本"],
            ["ProgressTextColor"] = ["Text Color", "Màu Chữ", "文字颜色"],
            ["ProgressDefaultUpdateText"] = ["New version available", "Có phiên bản mới", "有新版本可用"],
            ["ProgressDefaultCompletedText"] = ["Updated successfully", "Đã cập nhật thành công", "更新成功"],
            ["InvalidKey"] = ["Invalid tool key.", "Mã mở công cụ không hợp lệ.", "工具密钥无效。"],
            ["UseTemplate"] = ["Use Template", "Sử Dụng Mẫu Có Sẵn", "使用模板"],
            ["Template"] = ["Template", "Mẫu", "模板"],
            ["TemplateNotFound"] = ["Template folder not found.", "Không tìm thấy thư mục mẫu.", "未找到模板文件夹。"],
            ["TemplatePreview"] = ["Template Preview", "Xem Trước Mẫu", "模板预览"],
            ["Previous"] = ["Previous", "Trước", "上一个"],
            ["Next"] = ["Next", "Tiếp", "下一个"],
            ["UseThisTemplate"] = ["Use This Template", "Sử Dụng Mẫu Này", "使用此模板"],
            ["NoPreview"] = ["No preview image found.", "Không có ảnh xem trước.", "未找到预览图片。"],
            ["UpdateConfig"] = ["Update Config", "Cấu Hình Cập Nhật", "更新配置"],
            ["CreateUpdateFile"] = ["Create update", "Tạo bản cập nhật", "创建更新包"],
            ["LauncherUpdaterBuilder"] = ["Create Mu.exe", "Tạo Mu.exe", "创建 Mu.exe"],
            ["LauncherUpdaterDefaultWindowTitle"] = ["Launcher Updater", "Cập Nhật Launcher", "启动器更新器"],
            ["LauncherUpdaterDefaultStatusText"] = ["Downloading launcher update...", "Đang tải bản cập nhật launcher...", "正在下载启动器更新..."],
            ["LauncherUpdaterDefaultConnectionError"] = ["Cannot connect to the update server. Please check the Launcher.exe download link.", "Không kết nối được máy chủ cập nhật. Vui lòng kiểm tra đường link tải Launcher.exe.", "无法连接到更新服务器。请检查 Launcher.exe 下载链接。"],
            ["LauncherUpdaterDefaultProductName"] = ["DRAMELOR Launcher Updater", "DRAMELOR Trình Cập Nhật Launcher", "DRAMELOR 启动器更新器"],
            ["LauncherUpdaterDefaultFileDescription"] = ["Launcher updater", "Trình cập nhật launcher", "启动器更新器"],
            ["LauncherUpdaterEmptyUrlError"] = ["Launcher.exe update link is empty.", "Link cập nhật launcher.exe đang rỗng.", "Launcher.exe 更新链接为空。"],
            ["LauncherUpdaterCheckingProcess"] = ["Checking running launcher...", "Đang kiểm tra tiến trình...", "正在检查启动器进程..."],
            ["LauncherUpdaterDownloadingNewVersion"] = ["Downloading new version...", "Đang tải phiên bản mới...", "正在下载新版本..."],
            ["LauncherUpdaterInstalling"] = ["Installing update...", "Đang cài đặt...", "正在安装更新..."],
            ["LauncherUpdaterRestarting"] = ["Restarting launcher...", "Đang khởi động lại launcher...", "正在重启启动器..."],
            ["LauncherUpdaterCompletedClosing"] = ["Launcher update completed. Closing automatically in 2 seconds...", "Cập nhật launcher hoàn tất. Tự động đóng sau 2 giây...", "启动器更新完成。2 秒后自动关闭..."],
            ["LauncherUpdaterErrorTitle"] = ["Error", "Lỗi", "错误"],
            ["LauncherUpdaterErrorPrefix"] = ["Launcher update failed.", "Lỗi cập nhật launcher.", "启动器更新失败。"],
            ["LauncherUpdaterCannotAccessFile"] = ["Cannot access the file on the server. Please check URL: ", "Không truy cập được file trên máy chủ. Vui lòng kiểm tra URL: ", "无法访问服务器上的文件。请检查 URL："],
            ["LauncherUpdaterCannotWriteFile"] = ["Cannot write/delete launcher file. Please run as Administrator or close the running launcher/game.", "Không ghi/xóa được file launcher. Hãy chạy file bằng quyền Administrator hoặc đóng launcher/game đang chạy.", "无法写入/删除启动器文件。请以管理员身份运行，或关闭正在运行的启动器/游戏。"],
            ["LauncherUpdaterSyncPackage"] = ["Syncing Launcher folder...", "Đang đồng bộ thư mục Launcher...", "正在同步 Launcher 文件夹..."],
            ["LauncherUpdaterPackageMissing"] = ["Launcher/launcher.pkg was not found. Skipping Launcher folder sync...", "Không tìm thấy Launcher/launcher.pkg, bỏ qua đồng bộ thư mục Launcher...", "未找到 Launcher/launcher.pkg，跳过 Launcher 文件夹同步..."],
            ["LauncherUpdaterPackageSyncFailed"] = ["Cannot sync Launcher/launcher.pkg: ", "Không đồng bộ được Launcher/launcher.pkg: ", "无法同步 Launcher/launcher.pkg："],
            ["LauncherUpdaterHelp"] = ["This file automatically updates Launcher when a new Launcher version is available. When Launcher opens, it checks whether a newer Launcher version exists and, if so, automatically starts this file to update and download the latest Launcher version.", "Chức năng của File này sẽ tự động cập nhật Launcher nếu như Launcher có phiên bản mới. Khi mở Launcher thì Launcher sẽ kiểm tra có phiên bản Launcher mới hay không và nếu có thì nó sẽ tự động gọi file này để cập nhật và tải phiên bản Launcher mới nhất hoàn toàn tự động.", "此文件会在 Launcher 有新版本时自动更新 Launcher。打开 Launcher 时，Launcher 会检查是否存在新的 Launcher 版本；如果有，它会自动调用此文件进行更新并下载最新版本的 Launcher。"],
            ["LauncherUpdaterFileName"] = ["Output File Name", "Tên File Xuất", "输出文件名"],
            ["LauncherUpdaterUseBackground"] = ["Use Background Image", "Dùng Ảnh Nền", "使用背景图片"],
            ["LauncherUpdaterBackgroundImage"] = ["Background Image", "Ảnh Nền", "背景图片"],
            ["LauncherUpdaterIcon"] = ["Title Icon", "Icon Tiêu Đề", "标题图标"],
            ["LauncherUpdaterExeIcon"] = ["Exe File Icon", "Icon File Exe", "Exe 文件图标"],
            ["LauncherUpdaterRemoteUrl"] = ["Launcher Update URL", "Link Cập Nhật Launcher", "启动器更新链接"],
            ["LauncherPathUpdateSection"] = ["Update launcher paths", "Cập nhật đường dẫn Launcher", "更新启动器路径"],
            ["LauncherPathUpdateHelp"] = ["Launcher.exe is the game launcher display program. Mu.exe is the updater used to update Launcher.exe when a new version is available.", "Launcher.exe là phần mềm hiển thị trình khởi động cho trò chơi. Mu.exe là phần mềm dùng để cập nhật Launcher.exe khi có phiên bản mới.", "Launcher.exe 是游戏启动器显示程序。Mu.exe 用于在有新版本时更新 Launcher.exe。"],
            ["LauncherHostingUploadSection"] = ["Upload launcher to hosting", "Cập nhật launcher lên Hosting", "上传启动器到主机"],
            ["LauncherHostingUploadHelp"] = ["Select an FTP profile and local files, then upload the launcher package to the hosting path calculated from the public URLs above. The Launcher folder beside Launcher.exe is uploaded too so UI/assets stay synchronized.", "Chọn profile FTP và file local rồi upload gói launcher lên đúng thư mục hosting tính từ các link public phía trên. Thư mục Launcher nằm cạnh Launcher.exe cũng được upload để giao diện/tài nguyên đồng bộ.", "选择 FTP 配置和本地文件后，会根据上方公开链接计算主机目录并上传启动器包。Launcher.exe 旁边的 Launcher 文件夹也会一起上传，保证界面和资源同步。"],
            ["LauncherHostingUseFtp"] = ["Update via FTP", "Cập nhật qua FTP", "通过FTP更新"],
            ["LauncherHostingSelectFtp"] = ["FTP connection", "Kết nối FTP", "FTP连接"],
            ["LauncherHostingLauncherFile"] = ["Launcher.exe file", "File Launcher.exe", "Launcher.exe 文件"],
            ["LauncherHostingUpdaterFile"] = ["Updater / Mu.exe file", "File cập nhật Mu.exe", "更新器 / Mu.exe 文件"],
            ["LauncherHostingAutoUpload"] = ["Auto upload after export", "Tự cập nhật lên Hosting sau khi xuất file launcher", "导出启动器后自动上传"],
            ["LauncherHostingCleanRemoteBeforeUpload"] = ["Clean old hosting files before launcher upload", "Dọn sạch file cũ trên Hosting trước khi cập nhật launcher", "上传启动器前清空主机旧文件"],
            ["LauncherHostingUploadButton"] = ["Upload to hosting", "Cập nhật lên Hosting", "上传到主机"],
            ["LauncherHostingMissingFtp"] = ["Please select an FTP connection.", "Vui lòng chọn kết nối FTP.", "请选择FTP连接。"],
            ["LauncherHostingMissingLauncherUrl"] = ["Launcher update URL is empty.", "Link cập nhật Launcher.exe đang trống.", "Launcher.exe 更新链接为空。"],
            ["LauncherHostingMissingUpdaterUrl"] = ["Please open Update Config and enter the Mu.exe update path.", "Vui lòng vào mục Cấu Hình Cập Nhật để nhập đường dẫn file Mu.exe.", "请打开更新配置并输入 Mu.exe 更新路径。"],
            ["LauncherHostingMissingLauncherFile"] = ["Please select a valid Launcher.exe file.", "Vui lòng chọn đúng file Launcher.exe.", "请选择有效的 Launcher.exe 文件。"],
            ["LauncherHostingMissingUpdaterFile"] = ["Please select a valid updater / Mu.exe file.", "Vui lòng chọn đúng file cập nhật Mu.exe.", "请选择有效的更新器 / Mu.exe 文件。"],
            ["LauncherHostingMissingRemotePath"] = ["Cannot determine hosting upload path.", "Không xác định được đường dẫn upload trên Hosting.", "无法确定主机上传路径。"],
            ["LauncherHostingUploadComplete"] = ["Launcher hosting upload completed.", "Cập nhật launcher lên Hosting hoàn tất.", "启动器已上传到主机。"],
            ["LauncherHostingAutoUploadFailed"] = ["Export succeeded, but hosting upload failed: {0}", "Xuất file thành công, nhưng cập nhật lên Hosting thất bại: {0}", "导出成功，但上传到主机失败：{0}"],
            ["LauncherHostingUploadedCount"] = ["Uploaded {0} file(s).", "Đã upload {0} file.", "已上传 {0} 个文件。"],
            ["LauncherHostingNoProfiles"] = ["Create an FTP connection in Update Config first.", "Hãy tạo kết nối FTP trong Cấu Hình Cập Nhật trước.", "请先在更新配置中创建FTP连接。"],
            ["LauncherUpdaterShowTitleBar"] = ["Show Window Title Bar", "Hiện Title Cửa Sổ", "显示标题栏"],
            ["LauncherUpdaterWindowTitle"] = ["Window Title", "Tiêu Đề Cửa Sổ", "窗口标题"],
            ["LauncherUpdaterConnectionError"] = ["Connection Error Message", "Thông Báo Lỗi", "连接错误提示"],
            ["LauncherUpdaterStatusText"] = ["Status Text", "Nội Dung Hiển Thị", "状态文本"],
            ["LauncherUpdaterEditStatusContent"] = ["Edit Content", "Chỉnh Sửa Nội Dung", "编辑内容"],
            ["LauncherUpdaterStatusFont"] = ["Text Font", "Font Nội Dung", "文本字体"],
            ["LauncherUpdaterStatusFontSize"] = ["Text Size", "Size Nội Dung", "文本大小"],
            ["LauncherUpdaterStatusTextColor"] = ["Color", "Màu sắc", "颜色"],
            ["LauncherUpdaterDetailsSection"] = ["Details", "Thông Tin Details", "详细信息"],
            ["LauncherUpdaterFileVersion"] = ["File Version", "Phiên Bản File", "文件版本"],
            ["LauncherUpdaterProductVersion"] = ["Product Version", "Phiên Bản Sản Phẩm", "产品版本"],
            ["LauncherUpdaterProductName"] = ["Product Name", "Tên Sản Phẩm", "产品名称"],
            ["LauncherUpdaterFileDescription"] = ["File Description", "Mô Tả File", "文件说明"],
            ["LauncherUpdaterCopyright"] = ["Copyright", "Bản Quyền", "版权"],
            ["LauncherUpdaterFixedCopyright"] = ["DRAMELOR LAUCHER", "DRAMELOR LAUCHER", "DRAMELOR LAUCHER"],
            ["LauncherUpdaterWindowWidth"] = ["Window Width", "Chiều Rộng Cửa Sổ", "窗口宽度"],
            ["LauncherUpdaterWindowHeight"] = ["Window Height", "Chiều Cao Cửa Sổ", "窗口高度"],
            ["LauncherUpdaterShowProgressBar"] = ["Show Progress Bar", "Hiện Thanh Tải", "显示进度条"],
            ["LauncherUpdaterShowPercent"] = ["Show Download Percent", "Hiện Phần Trăm Tải", "显示下载百分比"],
            ["LauncherUpdaterProgressWidth"] = ["Progress Width", "Độ Dài Thanh Tải", "进度条宽度"],
            ["LauncherUpdaterProgressHeight"] = ["Progress Height", "Độ Cao Thanh Tải", "进度条高度"],
            ["LauncherUpdaterProgressTrackColor"] = ["Track Color", "Màu Nền Thanh Tải", "轨道颜色"],
            ["LauncherUpdaterProgressFillColor"] = ["Fill Color", "Màu Tiến Trình", "填充颜色"],
            ["LauncherUpdaterShowBorder"] = ["Use Border", "Dùng Border", "使用边框"],
            ["LauncherUpdaterBorderThickness"] = ["Border Thickness", "Độ Dày Border", "边框粗细"],
            ["LauncherUpdaterBorderColor"] = ["Border Color", "Màu Border", "边框颜色"],
            ["LauncherUpdaterCornerRadius"] = ["Corner Radius", "Bo Góc Thanh Tải", "圆角"],
            ["LauncherUpdaterEffect"] = ["Progress Effect", "Hiệu Ứng Thanh Tải", "进度效果"],
            ["LauncherUpdaterExportButton"] = ["Export Updater", "Xuất File", "导出更新器"],
            ["LauncherUpdaterCloseButton"] = ["Save And Close", "Lưu Và Đóng", "保存并关闭"],
            ["LauncherUpdaterPreviewButton"] = ["Preview Demo", "Xem Demo", "预览演示"],
            ["LauncherUpdaterGeneralSection"] = ["General", "Cấu Hình Chung", "常规配置"],
            ["LauncherUpdaterProgressSection"] = ["Progress Bar", "Thanh Tải", "进度条"],
            ["LauncherUpdaterProgressStyle"] = ["Progress Style", "Kiểu Thanh Tải", "进度条样式"],
            ["LauncherUpdaterProgressStyleColor"] = ["Color", "Màu Sắc", "颜色"],
            ["LauncherUpdaterProgressStyleImage"] = ["Image", "Hình Ảnh", "图片"],
            ["LauncherUpdaterProgressStyleEffect"] = ["Effect", "Hiệu Ứng", "效果"],
            ["LauncherUpdaterColorMode"] = ["Color Mode", "Kiểu Màu", "颜色模式"],
            ["LauncherUpdaterColorModeSolid"] = ["Solid Color", "Màu Đơn", "纯色"],
            ["LauncherUpdaterColorModeGradient"] = ["Gradient", "Đa Màu", "渐变"],
            ["LauncherUpdaterTrackColorButton"] = ["Track Color", "Màu Nền Thanh Tải", "轨道颜色"],
            ["LauncherUpdaterFillColorButton"] = ["Fill Color", "Màu Tiến Trình", "填充颜色"],
            ["LauncherUpdaterGradientStart"] = ["Gradient Start", "Màu Đầu", "渐变起点"],
            ["LauncherUpdaterGradientEnd"] = ["Gradient End", "Màu Cuối", "渐变终点"],
            ["LauncherUpdaterGradientAngle"] = ["Gradient Angle", "Góc Trộn Màu", "渐变角度"],
            ["LauncherUpdaterTrackImage"] = ["Track Image", "Ảnh Nền Thanh Tải", "轨道图片"],
            ["LauncherUpdaterFillImage"] = ["Fill Image", "Ảnh Tiến Trình", "填充图片"],
            ["LauncherUpdaterEffectBaseColor"] = ["Base Color", "Màu Gốc Hiệu Ứng", "效果基础色"],
            ["LauncherUpdaterEffectGlowColor"] = ["Highlight Color", "Màu Sáng Hiệu Ứng", "效果高亮色"],
            ["LauncherUpdaterGradientPreview"] = ["Gradient Preview", "Xem Trộn Màu", "渐变预览"],
            ["LauncherUpdaterRemoteUrlRequired"] = ["Please open Update Config and enter the Launcher.exe update path.", "Vui lòng vào mục Cấu Hình Cập Nhật để nhập đường dẫn file Launcher.exe.", "请打开更新配置并输入 Launcher.exe 更新路径。"],
            ["LauncherUpdaterInvalidOutputFile"] = ["Output file name is invalid.", "Tên file xuất không hợp lệ.", "输出文件名无效。"],
            ["LauncherUpdaterInvalidExeIcon"] = ["Please select a valid .ico file for the exe icon.", "Vui lòng chọn file .ico hợp lệ cho icon exe.", "请选择有效的 .ico 文件作为 exe 图标。"],
            ["LauncherUpdaterNeedFtpConfig"] = ["You must enable \"Use FTP for launcher upload\" in Update Config before using this function.", "Cần tích nút \"Dùng FTP để cập nhật launcher\" tại mục Cấu Hình Cập Nhật mới có thể sử dụng chức năng này.", "需要先在更新配置中勾选“使用FTP上传启动器”，才能使用此功能。"],
            ["LauncherUpdaterMuUploadComplete"] = ["Mu.exe updater uploaded to hosting.", "Đã cập nhật Mu.exe lên Hosting.", "Mu.exe 更新器已上传到主机。"],
            ["LauncherUpdaterRemoteUrlHint"] = ["Enter the launcher update URL here. It will be saved into config.", "Nhập link cập nhật launcher tại đây. Giá trị này sẽ được lưu vào cấu hình.", "在此输入启动器更新链接。该值会被保存到配置中。"],
            ["LauncherUpdaterEffectNone"] = ["None", "Không", "无"],
            ["LauncherUpdaterEffectGlow"] = ["Glow", "Phát Sáng", "发光"],
            ["LauncherUpdaterEffectPulse"] = ["Pulse", "Nhịp Sáng", "脉冲"],
            ["LauncherUpdaterEffectStripe"] = ["Stripe", "Vân Sọc", "条纹"],
            ["LauncherUpdaterEffectWave"] = ["Wave", "Gợn Sóng", "波浪"],
            ["LauncherUpdaterEffectSpark"] = ["Spark", "Tia Lửa", "火花"],
            ["LauncherUpdaterPreviewTitle"] = ["Updater Preview", "Xem Demo Updater", "更新器预览"],
            ["LauncherUpdaterPreviewDesktop"] = ["Demo Desktop", "Mô Phỏng Màn Hình", "桌面预览"],
            ["PickColor"] = ["Pick Color", "Chọn Màu", "选择颜色"],
            ["ColorCode"] = ["Color Code", "Mã Màu", "颜色代码"],
            ["ColorRed"] = ["Red", "Đỏ", "红色"],
            ["ColorGreen"] = ["Green", "Lục", "绿色"],
            ["ColorBlue"] = ["Blue", "Lam", "蓝色"],
            ["ColorOpacity"] = ["Opacity", "Độ Mờ", "透明度"],

            ["Md5FileListUrl"] = ["updatefile.txt path", "Đường dẫn file updatefile.txt", "updatefile.txt路径"],
            ["UpdateFilesPath"] = ["Update folder path", "Đường dẫn thư mục Update", "更新目录路径"],
            ["LauncherExeUploadPath"] = ["Launcher.exe upload path", "Đường dẫn upload chính file Launcher.exe", "Launcher.exe 上传路径"],
            ["MuExePath"] = ["Mu.exe path used to update Launcher", "Đường dẫn file Mu.exe dùng để cập nhật Launcher", "用于更新 Launcher 的 Mu.exe 路径"],
            ["LauncherExeIconPath"] = ["Launcher.exe file icon", "Icon file Launcher.exe", "Launcher.exe 文件图标"],
            ["UpdateConfigServerTitle"] = ["Server Config", "Cấu Hình Máy Chủ", "服务器配置"],
            ["UpdateConfigServerHelp"] = ["Configure game update links for each server. In multi-server mode, the selected server decides which update list and source folder the launcher will download.", "Cấu hình link cập nhật game cho từng máy chủ. Ở chế độ đa máy chủ, người chơi chọn máy chủ nào thì launcher sẽ dùng đúng danh sách cập nhật và thư mục source của máy chủ đó.", "为每个服务器配置游戏更新链接。在多服务器模式下，玩家选择哪个服务器，启动器就会使用该服务器对应的更新列表和资源目录。"],
            ["UpdateConfigEditServerName"] = ["Edit server name", "Sửa tên máy chủ", "编辑服务器名称"],
            ["UpdateConfigServerName"] = ["Server name", "Tên máy chủ", "服务器名称"],
            ["CreateUpdateVersion"] = ["Create update version", "Tạo Phiên Bản Cập Nhật", "创建更新版本"],
            ["CreateUpdateVersionHelp"] = ["Use Add to create a new version row below, then edit it if needed and save.", "Bấm Thêm để tạo phiên bản mới bên dưới, sau đó sửa nếu cần rồi lưu.", "点击添加在下方创建新版本，必要时编辑后保存。"],
            ["UpdateVersion"] = ["Version", "Phiên bản", "版本"],
            ["UpdateConfigAddServer"] = ["Add another update server", "Thêm máy chủ cập nhật", "添加更新服务器"],
            ["UpdateConfigLauncherTitle"] = ["Launcher Config", "Cấu Hình Launcher", "启动器配置"],
            ["UpdateConfigLauncherHelp"] = ["Configure the public URLs used to update Launcher.exe and the updater file. The hosting upload area can push Launcher.exe, Mu.exe, and the Launcher folder to FTP automatically or by button.", "Cấu hình link public để cập nhật Launcher.exe và file Mu.exe cập nhật launcher. Khu vực upload có thể đẩy Launcher.exe, Mu.exe và thư mục Launcher lên FTP bằng nút hoặc tự động sau khi xuất launcher.", "配置用于更新 Launcher.exe 和更新器 Mu.exe 的公开链接。上传区域可以手动或在导出后自动把 Launcher.exe、Mu.exe 和 Launcher 文件夹上传到 FTP。"],
            ["UpdateConfigOptionsTitle"] = ["Update Config", "Cấu Hình Cập Nhật", "更新配置"],
            ["UpdateConfigGeneralOptionsTitle"] = ["General", "Chung", "通用"],
            ["UpdateConfigLimitMessagesTitle"] = ["Limits / messages", "Giới hạn / thông báo", "限制 / 提示"],
            ["UpdateConfigOptionsHelp"] = ["Control launcher behavior when starting the game. Choose whether the launcher closes after starting the game or stays open.", "Điều khiển hành vi launcher khi khởi động game. Chọn đóng launcher sau khi chạy game hoặc giữ launcher tiếp tục mở.", "控制启动游戏时的启动器行为。选择启动游戏后关闭 Launcher，或保持 Launcher 打开。"],
            ["UpdateConfigShowOnlineServers"] = ["Show online servers", "Hiển thị Máy Chủ Online", "显示在线服务器"],
            ["UpdateConfigCloseAfterStart"] = ["Close Launcher after starting game", "Đóng Launcher sau khi khởi động game", "启动游戏后关闭 Launcher"],
            ["UpdateConfigHideWithF12"] = ["F12 hide to tray", "F12 ẩn vào thanh công cụ", "F12 隐藏到托盘"],
            ["UpdateConfigBatLog"] = ["Write launcher log (BATLOG 1)", "Ghi log launcher (BATLOG 1)", "写入启动器日志 (BATLOG 1)"],
            ["UpdateConfigAllowMultipleLaunchers"] = ["Keep Launcher open after starting", "Không tắt Launcher khi khởi động", "启动后不关闭 Launcher"],
            ["UpdateConfigIgnoreWindowsDpiConfiguration"] = ["Ignore Windows DPI Configuration", "Bỏ qua cấu hình DPI Windows", "忽略 Windows DPI 配置"],
            ["UpdateConfigLimitMainExeInstances"] = ["Limit game clients", "Giới hạn số lượng chơi game", "限制游戏客户端数量"],
            ["UpdateConfigMaxLauncherInstances"] = ["Game client quantity", "Số lượng chơi game", "游戏客户端数量"],
            ["UpdateConfigMaxLauncherInstancesPlaceholder"] = ["Quantity", "Số lượng", "数量"],
            ["UpdateConfigMainExeLimitMessage"] = ["Limit reached message", "Thông báo khi đạt giới hạn", "达到限制时的提示"],
            ["UpdateConfigMainExeLimitMessagePlaceholder"] = ["Limit reached message", "Thông báo khi đạt giới hạn", "达到限制时的提示"],
            ["MainExeLimitDefaultMessage"] = ["The maximum number of game clients is already running.", "Đã đạt giới hạn số lượng game đang chạy.", "已达到游戏客户端运行数量上限。"],
            ["MainExeLimitTitle"] = ["Quantity limit", "Giới hạn số lượng", "数量限制"],
            ["UpdateConfigSelectServerRequiredMessage"] = ["Message when server is not selected", "Thông báo khi chưa chọn máy chủ", "未选择服务器时的提示"],
            ["UpdateConfigSelectServerRequiredMessagePlaceholder"] = ["Message when no server is selected", "Thông báo khi chưa chọn máy chủ", "未选择服务器时的提示"],
            ["UpdateConfigDesktopShortcutNameLabel"] = ["Desktop shortcut name", "Tên lối tắt Desktop", "桌面快捷方式名称"],
            ["UpdateConfigDesktopShortcutPromptMessageLabel"] = ["Shortcut prompt message", "Thông báo tạo lối tắt", "快捷方式确认提示"],
            ["UpdateConfigDesktopShortcutDontAskAgainLabel"] = ["Don't ask again text", "Nội dung không hỏi lại", "不再询问文字"],
            ["UpdateConfigDesktopShortcutYesButtonLabel"] = ["Agree button", "Nút đồng ý", "同意按钮"],
            ["UpdateConfigDesktopShortcutNoButtonLabel"] = ["Cancel button", "Nút hủy", "取消按钮"],
            ["UpdateConfigServerIp"] = ["Server IP", "IP máy chủ", "服务器 IP"],
            ["UpdateConfigServerPort"] = ["Port connect", "Port connect", "连接端口"],
            ["UpdateFlowSingleServerTitle"] = ["Single-server startup workflow", "Qui trình khởi động máy chủ đơn", "单服务器启动流程"],
            ["UpdateFlowMultiServerTitle"] = ["Multi-server startup workflow", "Qui trình khởi động đa máy chủ", "多服务器启动流程"],
            ["UpdateFlowSinglePlayNow"] = ["Play Game button -> auto update -> main.exe", "Nút chơi game -> tự cập nhật -> main.exe", "进入游戏按钮 -> 自动更新 -> main.exe"],
            ["UpdateFlowSingleUpdateThenPlay"] = ["Update button appears when needed -> Play Game button -> main.exe", "Hiện nút cập nhật khi cần -> Nút chơi game -> main.exe", "需要更新时显示更新按钮 -> 进入游戏按钮 -> main.exe"],
            ["UpdateFlowMultiSelectPlay"] = ["Select server -> Play Game button -> auto update -> main.exe", "Chọn máy chủ -> Nút chơi game -> tự cập nhật -> main.exe", "选择服务器 -> 进入游戏按钮 -> 自动更新 -> main.exe"],
            ["UpdateFlowMultiSelectUpdatePlay"] = ["Select server -> Update button appears when needed -> Play Game button -> main.exe", "Chọn máy chủ -> Hiện nút cập nhật khi cần -> Nút chơi game -> main.exe", "选择服务器 -> 需要更新时显示更新按钮 -> 进入游戏按钮 -> main.exe"],
            ["UpdateConfigShowUpdateWithStart"] = ["Show with Play Game button", "Hiển thị cùng nút Chơi Game", "与进入游戏按钮同时显示"],
            ["UpdateFlowRequiresUpdateButton"] = ["This update mode requires an Update button in the launcher design. Please add a button with role Update before saving or exporting.", "Chế độ cập nhật này bắt buộc phải có nút Cập nhật trong thiết kế launcher. Vui lòng thêm nút có vai trò Cập nhật trước khi lưu hoặc xuất file.", "此更新模式要求启动器设计中必须有更新按钮。请先添加角色为更新的按钮，然后再保存或导出。"],
            ["FtpProfilesTitle"] = ["FTP connection list", "Danh sách kết nối FTP", "FTP连接列表"],
            ["FtpProfilesHelp"] = ["Create reusable FTP accounts here. Servers and launcher upload can choose one of these profiles, so users do not need to type host, account, and password repeatedly.", "Tạo danh sách tài khoản FTP dùng chung tại đây. Máy chủ và chức năng cập nhật launcher có thể chọn lại profile này, không cần nhập IP hosting, tài khoản và mật khẩu nhiều lần.", "在这里创建可重复使用的 FTP 账号。服务器和启动器上传功能都可以选择这些配置，无需重复输入主机、账号和密码。"],
            ["FtpAddProfile"] = ["Add FTP connection", "Thêm kết nối FTP", "添加FTP连接"],
            ["FtpName"] = ["FTP name", "Tên FTP", "FTP名称"],
            ["FtpHostingIp"] = ["Hosting IP / domain", "IP Hosting / tên miền", "主机IP / 域名"],
            ["FtpPort"] = ["Port", "Port", "端口"],
            ["FtpAccount"] = ["FTP account", "Tài khoản FTP", "FTP账号"],
            ["FtpPassword"] = ["FTP password", "Mật khẩu FTP", "FTP密码"],
            ["FtpRoot"] = ["FTP root", "Thư mục FTP", "FTP根目录"],
            ["FtpTestConnection"] = ["Check", "Kiểm tra", "检查"],
            ["FtpDelete"] = ["Delete", "Xóa", "删除"],
            ["FtpUse"] = ["Use FTP", "Dùng FTP", "使用FTP"],
            ["FtpCreateFolders"] = ["Create hosting folders", "Tạo thư mục Hosting", "创建主机目录"],
            ["FtpSelectProfile"] = ["Please select an FTP profile.", "Vui lòng chọn cấu hình FTP.", "请选择FTP配置。"],
            ["FtpConnected"] = ["FTP connected successfully", "Kết nối FTP thành công", "FTP连接成功"],
            ["FtpNoPreview"] = ["No files or folders returned.", "Không đọc được danh sách thư mục/file.", "未读取到文件或文件夹。"],
            ["FtpPreviewTitle"] = ["Files / folders at current FTP location", "Danh sách thư mục/file tại vị trí FTP hiện tại", "当前FTP位置的文件/文件夹"],
            ["FtpClose"] = ["Close", "Thoát", "关闭"],
            ["FtpCheckedCreated"] = ["Checked / created on FTP", "Đã kiểm tra / tạo trên FTP", "已在FTP上检查/创建"],
            ["FtpDirectoriesExist"] = ["Folders already exist on FTP", "Thư mục đã tồn tại trên FTP", "FTP目录已存在"],
            ["FtpDirectoriesCreated"] = ["Created missing folders on FTP", "Đã tạo thư mục còn thiếu trên FTP", "已在FTP上创建缺失目录"],
            ["FtpMissingHost"] = ["FTP host is not configured.", "Chưa cấu hình FTP host.", "尚未配置FTP主机。"],
            ["FtpCannotTest"] = ["Cannot test FTP connection.", "Không thể kiểm tra kết nối FTP.", "无法测试FTP连接。"],
            ["FtpCannotConfirmDirectory"] = ["FTP cannot confirm this folder exists: {0}", "FTP không xác nhận được thư mục đã tồn tại: {0}", "FTP无法确认此目录存在：{0}"],
            ["FtpCannotDeleteRemoteEntry"] = ["Cannot delete this FTP file/folder. Please check CHMOD/permission: {0}", "Không thể xóa file/thư mục FTP này. Hãy kiểm tra CHMOD/quyền ghi: {0}", "无法删除此 FTP 文件/文件夹。请检查 CHMOD/权限：{0}"],
            ["FtpNameResolutionFailure"] = ["Cannot resolve FTP host: {0}", "Không phân giải được tên miền FTP: {0}", "无法解析FTP主机：{0}"],
            ["FtpConnectFailure"] = ["Cannot connect to FTP: {0}. Check port, firewall, and whether FTP is enabled.", "Không kết nối được FTP: {0}. Hãy kiểm tra port, firewall và hosting đã bật FTP chưa.", "无法连接FTP：{0}。请检查端口、防火墙以及是否已启用FTP。"],
            ["FtpFtpsFailure"] = ["Cannot create FTPS connection. If hosting does not require FTPS, uncheck FTPS and try again.", "Không tạo được kết nối FTPS. Nếu hosting không bắt buộc FTPS, hãy bỏ check FTPS rồi thử lại.", "无法创建FTPS连接。如果主机不要求FTPS，请取消勾选FTPS后重试。"],
            ["FtpProtocolError"] = ["FTP returned error: {0}", "FTP trả về lỗi: {0}", "FTP返回错误：{0}"],
            ["FtpGenericFailure"] = ["FTP connection failed: {0}", "Kết nối FTP thất bại: {0}", "FTP连接失败：{0}"],
            ["BrowseLauncherUpdaterFile"] = ["Select launcher updater file", "Chọn file cập nhật launcher", "选择启动器更新文件"],
            ["BrowseLauncherIconFile"] = ["Select launcher icon file", "Chọn file icon launcher", "选择启动器图标文件"],
            ["SelectFolder"] = ["Select Folder", "Chọn Thư Mục", "选择文件夹"],
            ["SelectMd5File"] = ["Select MD5 File", "Chọn File MD5", "选择 MD5 文件"],
            ["CreateMd5File"] = ["Create update list", "Tạo danh sách cập nhật", "创建更新列表"],
            ["EncodeUploadList"] = ["Create update list", "Tạo danh sách cập nhật", "创建更新列表"],
            ["UpdateBuildDefaultMode"] = ["Default update file", "Tạo file cập nhật mặc định", "默认更新文件"],
            ["UpdateBuildDefaultHelp"] = ["Create an update file for the game folder. The encrypted list file name is taken from your registered 'Update list URL', for example: listupdate.txt or any custom .txt name. The soure folder will contain the update files that must be uploaded to the registered 'Update file folder URL'.", "Chức năng tạo file cập nhật cho thư mục game. Tên file mã hóa sẽ lấy theo tên bạn đã đăng ký trong 'Link danh sách cập nhật', ví dụ: listupdate.txt hoặc bất kỳ tên .txt nào bạn tự đặt. Thư mục soure sẽ chứa các file cần update lên hosting theo thư mục bạn đã đăng ký là 'Link thư mục file cập nhật'", "为游戏目录创建更新文件。加密列表文件名会从你注册的“更新列表链接”中读取，例如 listupdate.txt 或任意自定义 .txt 名称。soure 文件夹会保存需要上传到已注册“更新文件目录链接”的更新文件。"],
            ["UpdateBuildServerMode"] = ["Update file by server", "Tạo file cập nhật theo máy chủ", "按服务器创建更新文件"],
            ["UpdateBuildServerList"] = ["Server list", "Danh sách máy chủ", "服务器列表"],
            ["UpdateBuildNoFtpServers"] = ["No server is configured to use FTP.", "Chưa có máy chủ nào được cấu hình dùng FTP.", "没有服务器配置为使用FTP。"],
            ["UpdateBuildSelectServer"] = ["Please select at least one server.", "Vui lòng chọn ít nhất một máy chủ.", "请至少选择一个服务器。"],
            ["UpdateBuildCreatedList"] = ["Update list created.", "Đã tạo danh sách cập nhật.", "更新列表已创建。"],
            ["UpdateBuildUploadComplete"] = ["Hosting update completed.", "Cập nhật Hosting hoàn tất.", "主机更新完成。"],
            ["UpdateBuildUploadHosting"] = ["Update Hosting", "Update Hosting", "更新主机"],
            ["UpdateBuildCleanRemoteBeforeUpload"] = ["Delete all old data", "Xóa toàn bộ dữ liệu cũ", "删除全部旧数据"],
            ["UpdateBuildAddTask"] = ["Add update task", "Thêm cập nhật", "添加更新任务"],
            ["UpdateBuildLocalFolder"] = ["Local update folder", "Thư mục cập nhật local", "本地更新目录"],
            ["UpdateBuildManifestUrl"] = ["Update list URL", "Link danh sách cập nhật", "更新列表链接"],
            ["UpdateBuildSourceUrl"] = ["Update file folder URL", "Link thư mục file cập nhật", "更新文件目录链接"],
            ["UpdateBuildTaskTitle"] = ["Update task {0}", "Cập nhật {0}", "更新任务 {0}"],
            ["UpdateBuildSelectServerInTask"] = ["Server", "Máy chủ", "服务器"],
            ["UpdateBuildRemoveTask"] = ["Delete task", "Xóa cập nhật", "删除任务"],
            ["UpdateBuildRemoveServer"] = ["Remove server", "Xóa máy chủ", "移除服务器"],
            ["UpdateBuildNoServerTask"] = ["Please add an update task.", "Vui lòng thêm ít nhất một cập nhật.", "请至少添加一个更新任务。"],
            ["UpdateBuildSelectOutputFolder"] = ["Select output folder", "Chọn thư mục xuất file", "选择输出文件夹"],
            ["UpdateBuildDefaultCreated"] = ["Created encrypted update list and source folder.", "Đã tạo danh sách cập nhật mã hóa và thư mục soure.", "已创建加密更新列表和 soure 文件夹。"],
            ["RefreshSelectedHash"] = ["Refresh Selected Hash", "Làm Mới Hash Dòng Chọn", "刷新所选哈希"],
            ["FolderGame"] = ["Game Folder", "Thư Mục Game", "游戏文件夹"],
            ["Md5SourceFile"] = ["MD5 Source File", "File MD5 Nguồn", "MD5 源文件"],
            ["SecretKey"] = ["Secret Key", "Khóa Mã Hóa", "加密密钥"],
            ["InitVector"] = ["Initialization Vector", "Vector Khởi Tạo", "初始化向量"],
            ["OutputList"] = ["Output List", "Danh Sách Kết Quả", "输出列表"],
            ["SelectedLine"] = ["Selected Line", "Dòng Đang Chọn", "当前选中行"],
            ["UpdateFileBuilderHint"] = ["Double-click a result row to load it into the editor above.", "Nhấp đúp vào danh sách kết quả để nạp dòng vào ô chỉnh sửa bên trên.", "双击结果列表中的一行可将其加载到上方编辑框。"],
            ["InvalidFolder"] = ["Please select a valid folder.", "Vui lòng chọn thư mục hợp lệ!", "请选择有效文件夹。"],
            ["SelectMd5First"] = ["Please create or select an MD5 list first.", "Vui lòng tạo hoặc chọn danh sách MD5 trước!", "请先创建或选择 MD5 列表。"],
            ["CreateMd5Success"] = ["MD5.txt created successfully.", "Đã tạo file MD5.txt thành công.", "MD5.txt 创建成功。"],
            ["EncodeSuccess"] = ["listupload.txt created successfully.", "Đã tạo file listupload.txt thành công.", "listupload.txt 创建成功。"],
            ["OperationError"] = ["Error", "Lỗi", "错误"],
            ["Completed"] = ["Completed", "Hoàn tất", "完成"],
            ["Ok"] = ["OK", "Đồng ý", "确认"],
            ["AddSound"] = ["Add Sound", "Thêm Sound", "添加声音"],
            ["ViewTemplates"] = ["View templates", "Xem mẫu", "查看模板"],
            ["TemplateButton"] = ["Button Templates", "Mẫu Nút", "按钮模板"],
            ["TemplateBackground"] = ["Background Templates", "Mẫu Nền", "背景模板"],
            ["TemplateGif"] = ["GIF Templates", "Mẫu Ảnh Gif", "GIF 模板"],
            ["TemplateVideo"] = ["Video Templates", "Mẫu Video", "视频模板"],
            ["TemplateProgress"] = ["Progress Templates", "Mẫu Tiến Trình", "进度条模板"],
            ["TemplateIcon"] = ["Icon Templates", "Mẫu Icon", "图标模板"],
            ["TemplateSound"] = ["Sound Templates", "Mẫu Âm Thanh", "声音模板"],
            ["TemplateEmpty"] = ["No template files found in media folder.", "Không tìm thấy file mẫu trong thư mục media.", "media 文件夹中未找到模板文件。"],
            ["TemplatePlay"] = ["Play", "Phát", "播放"],
            ["TemplatePause"] = ["Pause", "Dừng", "暂停"],
            ["AddWebsite"] = ["Add Website", "Thêm Website", "添加网站"],

            ["SettingsFeature"] = ["Settings Feature", "Chức năng cài đặt", "设置功能"],
            ["SettingsFeaturePanel"] = ["Settings Feature", "Chức năng cài đặt", "设置功能"],
            ["SettingsLanguageModeLabel"] = ["Language mode", "Chế độ ngôn ngữ", "语言模式"],
            ["SettingsLanguageModeSingle"] = ["1 language", "1 ngôn ngữ", "1 种语言"],
            ["SettingsLanguageModeMulti"] = ["2 languages", "2 ngôn ngữ", "2 种语言"],
            ["SettingsLanguageModeHelp"] = ["1 language only displays one option and always saves Lang:-1, so the game keeps Data/Lang.mpr and Data/Local files. 2 languages saves Lang ID and requires Lang.mpr plus selected language files under Data/Local/En, Vn, Cn, etc.", "1 ngôn ngữ chỉ hiển thị một lựa chọn và luôn lưu Lang:-1, game vẫn dùng Data/Lang.mpr và các file Data/Local. 2 ngôn ngữ mới lưu Lang ID và yêu cầu Lang.mpr cùng file ngôn ngữ trong Data/Local/En, Vn, Cn...", "1 种语言只显示一个选项并始终保存 Lang:-1，游戏继续使用 Data/Lang.mpr 和 Data/Local 文件。2 种语言才保存 Lang ID，并要求 Lang.mpr 和语言文件放在 Data/Local/En、Vn、Cn 等目录。"],
            ["SettingsDragHint"] = ["Click or drag an option into the launcher preview.", "Bấm hoặc kéo option vào vùng chỉnh sửa launcher.", "点击或拖动选项到启动器预览。"],
            ["SettingsOpenButton"] = ["Settings Display Customization", "Tùy chỉnh hiển thị Cài Đặt", "设置显示自定义"],
            ["SettingsResolutionSelect"] = ["Screen Options", "Tùy chọn màn hình", "屏幕选项"],
            ["SettingsLanguageCheck"] = ["Language Checkbox", "Check ngôn ngữ", "语言复选"],
            ["SettingsCharacterInput"] = ["Character Name Input", "Input tên nhân vật", "角色名输入"],
            ["SettingsOkButton"] = ["OK Button", "Nút đồng ý", "确认按钮"],
            ["SettingsCancelButton"] = ["Cancel Button", "Nút hủy", "取消按钮"],
            ["SettingsBackground"] = ["Background Image", "Hình nền", "背景图"],
            ["SettingsText"] = ["Text", "Text", "文本"],
            ["SettingsDesignerPanel"] = ["Settings UI Designer", "Thiết kế giao diện cài đặt", "设置界面设计"],
            ["SettingsDesignerHint"] = ["Design the independent settings popup opened by the launcher Settings button.", "Thiết kế popup cài đặt độc lập được mở bởi nút Cài Đặt trên launcher.", "设计由启动器设置按钮打开的独立设置弹窗。"],
            ["SettingsCanvasSize"] = ["Settings UI Size", "Kích thước giao diện cài đặt", "设置界面尺寸"],
            ["SettingsApplySize"] = ["Apply Size", "Áp dụng kích thước", "应用尺寸"],
            ["SettingsDesignerAddControls"] = ["Add Settings Controls", "Thêm control cài đặt", "添加设置控件"],
            ["SettingsObjectProperties"] = ["Object Properties", "Thuộc tính đối tượng", "对象属性"],
            ["SettingsResolutionFixedHint"] = ["Resolution choices are fixed and saved as DevModeIndex.", "Danh sách độ phân giải là cố định và sẽ lưu theo DevModeIndex.", "分辨率列表固定，并按 DevModeIndex 保存。"],
            ["SettingsLanguageFixedHint"] = ["Language choices are fixed and saved as Lang ID.", "Danh sách ngôn ngữ là cố định và sẽ lưu theo ID Lang.", "语言列表固定，并按 Lang ID 保存。"],
            ["SettingsLanguageMaxTwo"] = ["Languages, maximum 2", "Ngôn ngữ, tối đa 2", "语言，最多 2 个"],
            ["SettingsLanguageIdHint"] = ["Fixed IDs: En=0, Vn=1, Cn=2, Th=3, Ru=4, Br=5", "ID cố định: En=0, Vn=1, Cn=2, Th=3, Ru=4, Br=5", "固定 ID：En=0，Vn=1，Cn=2，Th=3，Ru=4，Br=5"],
            ["SettingsLanguageSelect"] = ["Add Language", "Thêm ngôn ngữ", "添加语言"],
            ["SettingsAccountInput"] = ["Account", "Tài khoản", "账号"],
            ["SettingsWindowModeCheck"] = ["Game Window", "Cửa sổ trò chơi", "游戏窗口"],
            ["SettingsFps60Check"] = ["60 FPS", "60 FPS", "60 FPS"],
            ["SettingsHideGameCheck"] = ["Hide Game", "Ẩn trò chơi", "隐藏游戏"],
            ["SettingsCamera3DCheck"] = ["Camera 3D", "Camera3D", "3D视角"],
            ["SettingsSaveButton"] = ["Save Button", "Nút lưu", "保存按钮"],
            ["SettingsAddText"] = ["Add Text", "Thêm chữ", "添加文字"],
            ["SettingsAddButton"] = ["Add Button", "Thêm nút", "添加按钮"],
            ["SettingsMinimizeImageButton"] = ["Image Minimize Button", "Nút _ bằng ảnh", "图片最小化按钮"],
            ["SettingsCloseImageButton"] = ["Image Close Button", "Nút X bằng ảnh", "图片关闭按钮"],
            ["SettingsBackToLauncher"] = ["Back To Launcher", "Quay về Launcher", "返回启动器"],

            ["SoundFile"] = ["Sound File", "Tệp Sound", "声音文件"],
            ["SoundMode"] = ["Sound Mode", "Chế Độ Sound", "声音模式"],
            ["SoundLoop"] = ["Loop", "Lặp", "循环"],
            ["SoundBackground"] = ["Background", "Nền", "背景"],
            ["SoundClick"] = ["On Click", "Khi Click", "点击时"],
            ["SoundAutoPlay"] = ["Play On Launcher Start", "Phát Khi Mở Launcher", "启动器打开时播放"],
            ["SoundShowToggle"] = ["Show Mute Checkbox", "Hiện Checkbox Tắt Tiếng", "显示静音复选框"],
            ["SoundToggleText"] = ["Mute Checkbox Text", "Text Checkbox Tắt Tiếng", "静音复选框文字"],
            ["SoundDefaultToggleText"] = ["Mute sound", "Tắt âm thanh", "静音"],
            ["SoundVolume"] = ["Volume", "Âm Lượng", "音量"],
            ["SoundPlaceholderHidden"] = ["Background sound hidden", "Nhạc nền đang ẩn", "背景音乐已隐藏"],
            ["SoundPlaceholderVisible"] = ["Mute checkbox", "Checkbox tắt tiếng", "静音复选框"],
            ["SelectSound"] = ["Select sound file", "Chọn file âm thanh", "选择音频文件"],

            ["ButtonBasicSection"] = ["Basic Settings", "Cấu Hình Cơ Bản", "基础设置"],
            ["ButtonStateSection"] = ["State Images", "Ảnh Trạng Thái", "状态图片"],
            ["ButtonActionSection"] = ["Actions", "Chức Năng", "功能"],
            ["ButtonTextSection"] = ["Text", "Text", "文字"],
            ["ButtonEditSection"] = ["Edit", "Sửa", "编辑"],
            ["ButtonSettingsSection"] = ["Settings", "Cài Đặt", "设置"],
            ["ButtonEffectSection"] = ["Effects", "Hiệu Ứng", "效果"],
            ["ButtonCustomizeSection"] = ["Customize", "Tùy Chỉnh", "自定义"],
            ["ButtonEffectUnsupported"] = ["This button type does not use hover/click effects.", "Loại nút này không dùng hiệu ứng hover/click.", "此按钮类型不使用悬停/点击效果。"],
            ["ButtonGroupSection"] = ["Group And State", "Nhóm Và Trạng Thái", "分组与状态"],
            ["ButtonLayoutSection"] = ["Position And Size", "Vị Trí Và Kích Thước", "位置与尺寸"],
            ["ButtonLayoutShort"] = ["Position", "Vị Trí", "位置"],
            ["ButtonType"] = ["Button Type", "Loại Nút", "按钮类型"],
            ["ButtonTypeStandard"] = ["Standard Button", "Nút Thường", "标准按钮"],
            ["ButtonTypeImage"] = ["Image Button", "Nút Hình Ảnh", "图片按钮"],
            ["ButtonTypeCheckbox"] = ["Checkbox", "Nút Checkbox", "复选框"],
            ["ButtonTypeSelect"] = ["List Card", "Thẻ danh sách", "列表卡片"],
            ["ButtonTypeGroup"] = ["Group State", "Nút Theo Nhóm", "分组状态"],
            ["ButtonRole"] = ["Button Role", "Vai Trò Nút", "按钮角色"],
            ["ButtonRoleCustom"] = ["Custom", "Nút Tùy Chỉnh", "自定义按钮"],
            ["ButtonRoleStart"] = ["Start", "Nút Khởi Động", "启动按钮"],
            ["ButtonRoleUpdate"] = ["Update", "Nút Cập Nhật", "更新按钮"],
            ["ButtonRoleOpenUrl"] = ["Open Link", "Nút Mở Link", "打开链接按钮"],
            ["ButtonRoleOpenWindow"] = ["Notice Dialog", "Bảng Thông Báo", "通知窗口按钮"],
            ["ButtonRoleOpenSettings"] = ["Open Settings Button", "Nút Mở Cài Đặt", "打开设置按钮"],
            ["ButtonRoleSwitchState"] = ["Switch State", "Nút Chuyển Trạng Thái", "切换状态按钮"],
            ["ButtonContent"] = ["Content", "Nội Dung", "内容"],
            ["ButtonDisplaySection"] = ["Display", "Hiển Thị", "显示"],
            ["ButtonDisplayMode"] = ["Display Mode", "Kiểu Hiển Thị", "显示模式"],
            ["ButtonBackgroundColor"] = ["Background Color", "Màu Nền", "背景色"],
            ["ButtonVisualSource"] = ["Button Source", "Nguồn Nút", "按钮来源"],
            ["ButtonUseShape"] = ["Use Drawing Shape", "Sử Dụng Hình Vẽ", "使用绘制形状"],
            ["ButtonUseImageSource"] = ["Use Image", "Sử Dụng Hình Ảnh", "使用图片"],
            ["ButtonBorderSection"] = ["Border", "Đường Viền", "边框"],
            ["ButtonFillSection"] = ["Button Fill", "Nút", "按钮填充"],
            ["ButtonBorderThickness"] = ["Border Size", "Kích Thước Đường Viền", "边框大小"],
            ["ButtonBorderColor"] = ["Border Color", "Màu Đường Viền", "边框颜色"],
            ["ButtonBorderGradientColor"] = ["Border Gradient Color", "Màu Đa Sắc Viền", "边框渐变色"],
            ["ButtonFillGradientColor"] = ["Button Gradient Color", "Màu Đa Sắc Nút", "按钮渐变色"],
            ["ButtonColorMode"] = ["Background", "Màu nền", "背景"],
            ["ButtonBorderToggle"] = ["Border", "Đường viền", "边框"],
            ["ButtonBorderNone"] = ["No Border", "Không Viền", "无边框"],
            ["ButtonBorderEnabled"] = ["Use Border", "Có Viền", "使用边框"],
            ["ButtonColorModeSolid"] = ["Solid Color", "Đơn Màu", "单色"],
            ["ButtonColorModeGradient"] = ["Gradient", "Đa Sắc", "渐变"],
            ["ButtonShapePresets"] = ["Shape Presets", "Mẫu Hình Nút", "形状模板"],
            ["ButtonShapeBasic"] = ["Basic Shapes", "Hình Cơ Bản", "基础形状"],
            ["ButtonShapePolygon"] = ["Polygons", "Đa Giác", "多边形"],
            ["ButtonShapeStar"] = ["Stars", "Ngôi Sao", "星形"],
            ["ButtonShapeArrow"] = ["Arrows", "Mũi Tên", "箭头"],
            ["ButtonShapeBubble"] = ["Bubbles", "Bong Bóng", "气泡"],
            ["ButtonShapeSymbol"] = ["Symbols", "Biểu Tượng", "符号"],
            ["ButtonShapeBannerGroup"] = ["Banners", "Ruy Băng", "横幅"],
            ["ButtonShapeRectangle"] = ["Rectangle", "Chữ Nhật", "矩形"],
            ["ButtonShapeRoundedRectangle"] = ["Rounded Rectangle", "Chữ Nhật Bo Góc", "圆角矩形"],
            ["ButtonShapeEllipse"] = ["Circle", "Hình Tròn", "圆形"],
            ["ButtonShapeTriangle"] = ["Triangle", "Tam Giác", "三角形"],
            ["ButtonShapeDiamond"] = ["Diamond", "Hình Thoi", "菱形"],
            ["ButtonShapeParallelogram"] = ["Parallelogram", "Bình Hành", "平行四边形"],
            ["ButtonShapeTrapezoid"] = ["Trapezoid", "Hình Thang", "梯形"],
            ["ButtonShapePill"] = ["Pill", "Viên Thuốc", "胶囊"],
            ["ButtonShapeCapsuleCut"] = ["Cut Capsule", "Viên Cắt Góc", "切角胶囊"],
            ["ButtonShapePentagon"] = ["Pentagon", "Ngũ Giác", "五边形"],
            ["ButtonShapeHexagon"] = ["Hexagon", "Lục Giác", "六边形"],
            ["ButtonShapeOctagon"] = ["Octagon", "Bát Giác", "八边形"],
            ["ButtonShapeDecagon"] = ["Decagon", "Thập Giác", "十边形"],
            ["ButtonShapeStar5"] = ["5-Point Star", "Sao 5 Cánh", "五角星"],
            ["ButtonShapeStar8"] = ["8-Point Star", "Sao 8 Cánh", "八角星"],
            ["ButtonShapeBurst"] = ["Burst", "Tia Nổ", "爆炸星形"],
            ["ButtonShapeArrowRight"] = ["Right Arrow", "Mũi Tên Phải", "右箭头"],
            ["ButtonShapeArrowLeft"] = ["Left Arrow", "Mũi Tên Trái", "左箭头"],
            ["ButtonShapeArrowUp"] = ["Up Arrow", "Mũi Tên Lên", "上箭头"],
            ["ButtonShapeArrowDown"] = ["Down Arrow", "Mũi Tên Xuống", "下箭头"],
            ["ButtonShapeDoubleArrow"] = ["Double Arrow", "Mũi Tên Đôi", "双向箭头"],
            ["ButtonShapeChevronRight"] = ["Chevron", "Mũi Tên Gấp", "折角箭头"],
            ["ButtonShapeSpeechBubble"] = ["Speech Bubble", "Khung Thoại", "对话气泡"],
            ["ButtonShapeRoundSpeechBubble"] = ["Round Bubble", "Khung Thoại Bo", "圆角气泡"],
            ["ButtonShapeCloud"] = ["Cloud", "Đám Mây", "云朵"],
            ["ButtonShapeHeart"] = ["Heart", "Trái Tim", "爱心"],
            ["ButtonShapeLightning"] = ["Lightning", "Tia Sét", "闪电"],
            ["ButtonShapePlay"] = ["Play", "Nút Play", "播放"],
            ["ButtonShapeShield"] = ["Shield", "Khiên", "盾牌"],
            ["ButtonShapeBookmark"] = ["Bookmark", "Đánh Dấu", "书签"],
            ["ButtonShapeDocument"] = ["Document", "Tài Liệu", "文档"],
            ["ButtonShapeCylinder"] = ["Cylinder", "Hình Trụ", "圆柱"],
            ["ButtonShapeBanner"] = ["Banner", "Ruy Băng", "横幅"],
            ["ButtonShapeRibbon"] = ["Ribbon", "Dải Ruy Băng", "丝带"],
            ["ButtonShapeWaveBanner"] = ["Wave Banner", "Ruy Băng Sóng", "波浪横幅"],
            ["ButtonImageDragHint"] = ["Images added as a button from the asset menu are automatically image buttons.", "Kéo/thêm ảnh từ mẫu bằng chức năng thêm nút sẽ tự nhận là nút hình ảnh.", "从素材菜单作为按钮添加图片时，会自动成为图片按钮。"],
            ["ButtonCornerRadius"] = ["Corner Radius", "Bo Góc", "圆角"],
            ["ButtonActionLabel"] = ["Button Action", "Chức Năng Nút", "按钮功能"],
            ["ButtonActionNone"] = ["Do Nothing", "Không Làm Gì", "无操作"],
            ["ButtonActionOpenUrl"] = ["Open Link", "Mở Liên Kết", "打开链接"],
            ["ButtonActionOpenWindow"] = ["Show Notice", "Hiển Thị Bảng Thông Báo", "显示通知窗口"],
            ["ButtonActionOpenSettings"] = ["Open Settings", "Mở Cài Đặt", "打开设置"],
            ["ButtonActionClose"] = ["Close Launcher", "Tắt Launcher", "关闭启动器"],
            ["ButtonActionMinimizeLauncher"] = ["Minimize Launcher", "Thu Nhỏ Launcher", "最小化启动器"],
            ["ButtonActionHideToTray"] = ["Hide To Tray", "Ẩn Vào Khay Hệ Thống", "隐藏到托盘"],
            ["ButtonActionStartGame"] = ["Start Game", "Chạy Game", "启动游戏"],
            ["ButtonActionRunProgram"] = ["Run Program", "Chạy Chương Trình", "运行程序"],
            ["ButtonActionSwitchState"] = ["Switch Group State", "Chuyển Trạng Thái Nhóm", "切换分组状态"],
            ["ButtonLinkPath"] = ["Link Or Path", "Link Hoặc Đường Dẫn", "链接或路径"],
            ["ButtonWindowTitle"] = ["Notice Title", "Tiêu Đề Thông Báo", "通知标题"],
            ["ButtonWindowContent"] = ["Notice Content", "Nội Dung Thông Báo", "通知内容"],
            ["ButtonTargetGroup"] = ["Target Group", "Nhóm Đích", "目标分组"],
            ["ButtonTargetState"] = ["Target State", "Trạng Thái Đích", "目标状态"],
            ["ButtonVisibilityMode"] = ["Visibility Rule", "Luật Ẩn Hiện", "显示规则"],
            ["ButtonVisibilityAlways"] = ["Always Show", "Luôn Hiện", "始终显示"],
            ["ButtonVisibilityAlwaysHidden"] = ["Always Hide", "Luôn Ẩn", "始终隐藏"],
            ["ButtonVisibilityShowWithStart"] = ["Overlay Play button when update is required", "Đè lên nút Chơi khi cần cập nhật", "需要更新时覆盖进入游戏按钮"],
            ["ButtonVisibilityOnlyWhenUpdateRequired"] = ["Show When Update Required", "Chỉ Hiện Khi Cần Cập Nhật", "需要更新时显示"],
            ["ButtonVisibilityHideWhenUpdateRequired"] = ["Hide When Update Required", "Ẩn Khi Cần Cập Nhật", "需要更新时隐藏"],
            ["ButtonRequireUpdateBeforeAction"] = ["Require Update Before Start", "Bắt Cập Nhật Trước Khi Chạy", "更新后才能启动"],
            ["ButtonUpdateLauncherAuto"] = ["Auto Update Launcher", "Tự Cập Nhật Launcher", "自动更新启动器"],
            ["ButtonUpdateLauncherWithButton"] = ["Update Launcher On Button", "Cập Nhật Launcher Cùng Nút", "按钮更新启动器"],
            ["ButtonUpdateGameWithButton"] = ["Update Game", "Cập Nhật Game", "更新游戏"],
            ["ButtonUpdateSectionHint"] = ["Launcher update can run automatically or on button click. Game update stays enabled.", "Launcher có thể tự cập nhật khi mở hoặc cập nhật bằng nút. Cập nhật game luôn được bật.", "启动器可自动更新或通过按钮更新，游戏更新始终启用。"],
            ["UpdateNoAction"] = ["No update is needed right now.", "Hiện tại không có cập nhật nào cần thực hiện.", "当前没有需要执行的更新。"],
            ["UpdateRunLauncherUpdaterFailed"] = ["Cannot start the launcher updater file.", "Không thể chạy file cập nhật launcher.", "无法启动启动器更新程序。"],
            ["UpdateGameCompleted"] = ["Game update completed.", "Cập nhật game hoàn tất.", "游戏更新完成。"],
            ["UpdateGameFailed"] = ["Game update failed.", "Cập nhật game thất bại.", "游戏更新失败。"],
            ["MissingFileTitle"] = ["Missing File", "Không Tìm Thấy File", "文件未找到"],
            ["MissingUpdaterFile"] = ["Cannot find updater file: {0}", "Không tìm thấy file cập nhật launcher: {0}", "未找到启动器更新文件: {0}"],
            ["MissingStartFile"] = ["Cannot find start file: {0}", "Không tìm thấy file khởi động: {0}", "未找到启动文件: {0}"],
            ["ButtonHoverEffect"] = ["Hover Effect", "Hiệu Ứng Rê Chuột", "悬停效果"],
            ["ButtonHoverEffectType"] = ["Hover Effect Type", "Loại Hiệu Ứng Rê Chuột", "悬停效果类型"],
            ["ButtonClickEffect"] = ["Click Effect", "Hiệu Ứng Click", "点击效果"],
            ["ButtonIdleEffect"] = ["Default Effect", "Hiệu Ứng Mặc Định", "默认效果"],
            ["ButtonEffectModeNone"] = ["Default", "Mặc Định", "默认"],
            ["ButtonEffectModeHover"] = ["Hover", "Rê Chuột", "悬停"],
            ["ButtonEffectModeClick"] = ["Click", "Ấn Nút", "点击"],
            ["ButtonEffectNoneHint"] = ["No button effect is applied.", "Không áp dụng hiệu ứng nào cho nút.", "不应用任何按钮效果。"],
            ["ButtonEffectNone"] = ["None", "Không", "无"],
            ["ButtonEffectGlow"] = ["Glow", "Phát Sáng", "发光"],
            ["ButtonEffectGlowStrong"] = ["Strong Glow", "Phát Sáng Mạnh", "强发光"],
            ["ButtonEffectGlowPulse"] = ["Pulsing Glow", "Phát Sáng Nhịp", "脉冲发光"],
            ["ButtonEffectScale"] = ["Scale", "Phóng Nhẹ", "缩放"],
            ["ButtonEffectLift"] = ["Lift Up", "Nhấc Lên", "上浮"],
            ["ButtonEffectSlideRight"] = ["Slide Right", "Trượt Sang Phải", "向右滑动"],
            ["ButtonEffectSwapHover"] = ["Swap To Hover Image", "Đổi Ảnh Hover", "切换悬停图片"],
            ["ButtonEffectPress"] = ["Press Down", "Nhấn Xuống", "按下"],
            ["ButtonEffectFlash"] = ["Flash", "Nháy Sáng", "闪烁"],
            ["ButtonClickPulse"] = ["Click Pulse", "Click Phóng Nhịp", "点击脉冲"],
            ["ButtonClickBounce"] = ["Click Bounce", "Click Nảy", "点击弹跳"],
            ["ButtonEffectSwapClick"] = ["Swap To Click Image", "Đổi Ảnh Click", "切换点击图片"],
            ["ButtonIdleBlink"] = ["Blink", "Nhấp Nháy", "闪烁"],
            ["ButtonIdlePulse"] = ["Pulse", "Nhịp Phóng", "脉冲"],
            ["ButtonIdleBreathGlow"] = ["Breathing Glow", "Phát Sáng Thở", "呼吸发光"],
            ["ButtonIdleFloat"] = ["Float", "Lơ Lửng", "漂浮"],
            ["ButtonHoverCategoryGlow"] = ["Glow Effects", "Nhóm Phát Sáng", "发光效果"],
            ["ButtonHoverCategoryMove"] = ["Move Effects", "Nhóm Di Chuyển", "移动效果"],
            ["ButtonHoverCategoryImage"] = ["Image Swap", "Nhóm Đổi Ảnh", "图片切换"],
            ["ButtonGroupName"] = ["Group Name", "Tên Nhóm", "分组名称"],
            ["ButtonStateName"] = ["State Name", "Tên Trạng Thái", "状态名称"],
            ["ButtonDefaultState"] = ["Default Group State", "Là Trạng Thái Mặc Định", "默认状态"],
            ["ButtonSelectOptions"] = ["Select Options", "Danh Sách Lựa Chọn", "选择项列表"],
            ["ButtonChecked"] = ["Checked State", "Checkbox Đang Chọn", "已勾选"],
            ["ButtonFont"] = ["Font", "Phông Chữ", "字体"],
            ["ButtonDefaultGroupName"] = ["Group1", "Nhóm 1", "分组1"],
            ["ButtonDefaultStateName"] = ["Default", "Mặc Định", "默认"],
            ["ButtonDefaultStateLabel"] = ["State", "Trạng Thái", "状态"],
            ["ButtonUseImage"] = ["Use Image Background", "Dùng Hình Ảnh Nền", "使用图片背景"],
            ["ButtonImageNormal"] = ["Normal Image", "Ảnh Mặc Định", "默认图片"],
            ["ButtonImageHover"] = ["Hover Image", "Ảnh Hover", "悬停图片"],
            ["ButtonImageClick"] = ["Click Image", "Ảnh Click", "点击图片"],
            ["ButtonAlignment"] = ["Text Alignment", "Căn Chữ", "文字对齐"],
            ["ButtonAlignLeft"] = ["Left", "Trái", "左对齐"],
            ["ButtonAlignCenter"] = ["Center", "Giữa", "居中"],
            ["ButtonAlignRight"] = ["Right", "Phải", "右对齐"],
            ["ButtonSelectPlaceholder"] = ["Option 1|Option 2|Option 3", "Lựa chọn 1|Lựa chọn 2|Lựa chọn 3", "选项1|选项2|选项3"],
            ["ButtonStartDefaultText"] = ["Start", "Khởi Động", "启动"],
            ["ButtonUpdateDefaultText"] = ["Update", "Cập Nhật", "更新"],
            ["ButtonOpenWindowDefaultText"] = ["Notice", "Thông Báo", "通知"],
            ["ButtonOpenSettingsDefaultText"] = ["Settings", "Cài Đặt", "设置"],
            ["ButtonListSection"] = ["Existing Buttons", "Danh Sách Nút Hiện Có", "现有按钮列表"],
            ["ButtonListEmpty"] = ["No buttons added yet.", "Chưa có nút nào được thêm.", "尚未添加按钮。"],
            ["UpdateRequiredTitle"] = ["Update Required", "Yêu Cầu Cập Nhật", "需要更新"],
            ["UpdateRequiredMessage"] = ["Please update the game before starting.", "Vui lòng cập nhật game trước khi khởi động.", "请先更新游戏再启动。"],
            ["ExportSuccessTitle"] = ["Export Complete", "Xuất File Thành Công", "导出成功"],
            ["ExportSuccessMessage"] = ["Launcher was exported successfully.", "Đã xuất launcher thành công.", "启动器导出成功。"],
            ["ExportKeepFilesTogether"] = ["Keep all exported files in the same folder as launcher.exe.", "Hãy giữ toàn bộ file đã xuất cùng thư mục với launcher.exe.", "请将所有导出文件与 launcher.exe 放在同一文件夹中。"],
            ["ExportRequiresRuntime"] = [".NET Framework 4.7.2 may be required on the target machine.", "Máy đích có thể cần cài .NET Framework 4.7.2 để mở launcher.", "目标机器可能需要安装 .NET Framework 4.7.2 才能打开启动器。"],
            ["ExportSafeModeIconNotice"] = ["Compatibility launcher export is active for Win7/Win8 support. Custom exe icon is temporarily not applied.", "Đang dùng launcher tương thích Win7/Win8. Icon exe tùy chỉnh tạm thời chưa áp dụng.", "当前使用兼容 Win7/Win8 的启动器导出模式。自定义 exe 图标暂未应用。"],
            ["ExportOutputFileInUse"] = ["launcher.exe is currently locked, so the tool exported to a timestamped fallback file in the same folder.", "launcher.exe đang bị Windows hoặc chương trình khác giữ file, nên phần mềm đã xuất sang file dự phòng có thời gian trong cùng thư mục.", "launcher.exe 当前被 Windows 或其他程序占用，因此工具已导出到同一目录中的带时间后缀备用文件。"],
            ["OpenFile"] = ["Open File", "Mở File", "打开文件"],
            ["Close"] = ["Close", "Thoát", "关闭"],
            ["FrameShort"] = ["Frame", "Khung", "框"],
            ["WidthShort"] = ["W", "W", "W"],
            ["HeightShort"] = ["H", "H", "H"],

            ["TextMotion"] = ["Motion", "Chuyển động", "动画"],
            ["TextMotionTitle"] = ["Text Motion", "Chuyển động chữ", "文字动画"],
            ["TextMotionHint"] = ["Pick a motion to preview it live. Higher speed runs faster.", "Chọn là chạy thử ngay trên màn hình live. Tốc độ càng lớn thì chạy càng nhanh.", "选择动画后会在画布实时预览。速度越高播放越快。"],
            ["TextMotionNone"] = ["None", "Không", "无"],
            ["TextMotionFade"] = ["Fade", "Mờ dần", "淡入淡出"],
            ["TextMotionPulse"] = ["Pulse", "Nhấp nháy", "脉冲"],
            ["TextMotionSlide"] = ["Slide", "Trượt ngang", "横向滑动"],
            ["TextMotionPop"] = ["Pop", "Bật lên", "弹出"],
            ["TextMotionBounce"] = ["Bounce", "Nảy", "弹跳"],
            ["TextMotionShake"] = ["Shake", "Rung", "抖动"],
            ["TextMotionFloat"] = ["Float", "Lơ lửng", "漂浮"],
            ["TextMotionDrift"] = ["Drift", "Trôi nhẹ", "轻微漂移"],
            ["TextMotionFlash"] = ["Flash", "Chớp sáng", "闪光"],
            ["TextMotionBlink"] = ["Blink", "Nháy nhanh", "快速闪烁"],
            ["TextMotionWave"] = ["Wave", "Lượn sóng", "波浪"],
            ["TextMotionJitter"] = ["Jitter", "Giật nhẹ", "轻微抖动"],
            ["TextMotionDrop"] = ["Drop", "Rơi xuống", "下落"],
            ["TextMotionRise"] = ["Rise", "Bay lên", "上升"],
            ["TextMotionBreath"] = ["Breath", "Thở sáng", "呼吸光"],
            ["TextMotionWaveLetters"] = ["Letter Wave", "Sóng từng chữ", "逐字波浪"],
            ["TextMotionBounceLetters"] = ["Letter Bounce", "Nảy từng chữ", "逐字弹跳"],
            ["TextMotionTypewriter"] = ["Typewriter", "Đánh chữ", "打字机"],
            ["TextMotionFlipLetters"] = ["Letter Flip", "Lật từng chữ", "逐字翻转"],
            ["TextMotionBlurReveal"] = ["Blur Reveal", "Rõ nét dần", "模糊显现"],
            ["TextMotionOrbitLetters"] = ["Orbit", "Quỹ đạo chữ", "轨道文字"],
            ["TextMotionScatterGather"] = ["Scatter/Gather", "Tản rồi gom", "散开聚合"],
            ["TextMotionShimmerLetters"] = ["Shimmer", "Ánh sáng lướt", "闪光"],
            ["TextMotionRiseCascade"] = ["Rise Cascade", "Trồi lên lần lượt", "级联上升"],
            ["TextMotionDropCascade"] = ["Drop Cascade", "Rơi lần lượt", "级联下落"],
            ["TextMotionPopLetters"] = ["Letter Pop", "Bật từng chữ", "逐字弹出"],
            ["TextMotionJitterLetters"] = ["Micro Jitter", "Rung từng chữ", "逐字抖动"],
            ["TextMotionSwingLetters"] = ["Swing", "Đung đưa", "摇摆"],
            ["TextMotionElasticLetters"] = ["Elastic", "Co giãn đàn hồi", "弹性伸缩"],
            ["TextMotionFadeCascade"] = ["Fade Cascade", "Mờ hiện lần lượt", "级联淡入"],
            ["TextMotionIntensity"] = ["Intensity", "Cường độ", "强度"],
            ["TextMotionUnit"] = ["Animate By", "Kiểu chạy", "动画单位"],
            ["TextMotionUnitCharacter"] = ["Character", "Ký tự", "字符"],
            ["TextMotionUnitWord"] = ["Word", "Từ", "单词"],
            ["Speed"] = ["Speed", "Tốc độ", "速度"],
            ["Position"] = ["Position", "Vị trí", "位置"],
            ["EditSelected"] = ["Edit", "Chỉnh sửa", "编辑"],
            ["RemoveBackground"] = ["Remove BG", "Xóa nền", "移除背景"],
            ["Flip"] = ["Flip", "Lật", "翻转"],
            ["ImageFlipHorizontal"] = ["Flip left/right", "Lật trái/phải", "左右翻转"],
            ["ImageFlipVertical"] = ["Flip up/down", "Lật lên/xuống", "上下翻转"],
            ["Cut"] = ["Cut", "Cắt", "裁剪"],
            ["DurationSample"] = ["9.6 sec", "9.6 giây", "9.6 秒"],
            ["DuplicateShort"] = ["Copy", "Sao chép", "复制"],
            ["DeleteShort"] = ["Del", "Xóa", "删除"],

            ["FontWindowsHint"] = ["Fonts are loaded from Windows. The list loads 20 fonts at a time to avoid lag.", "Font được lấy từ Windows. Danh sách tải từng 20 font để tránh lag.", "字体来自 Windows。列表每次加载 20 个字体以避免卡顿。"],
            ["FontSearch"] = ["Search font", "Tìm font", "搜索字体"],
            ["FontSearchHint"] = ["Type a font name to search all Windows fonts without loading the whole list.", "Nhập tên font để tìm toàn bộ font Windows mà không cần tải cả danh sách.", "输入字体名称即可搜索全部 Windows 字体，无需加载完整列表。"],
            ["FontSearchNoResult"] = ["No matching font.", "Không tìm thấy font phù hợp.", "没有匹配的字体。"],
            ["FontLoadMore"] = ["Load more fonts", "Tải thêm font", "加载更多字体"],
            ["FontPreviewSample"] = ["AaBbCc", "AaBbCc", "Aa字Bb"],
            ["TextEffectHint"] = ["Pick a text effect. Effects are rendered by SkiaSharp as transparent PNG without adding a text background.", "Chọn mẫu effect cho chữ. Effect render bằng SkiaSharp thành PNG trong suốt, không thêm nền cho text.", "选择文字效果。效果由 SkiaSharp 渲染为透明 PNG，不会给文字添加背景。"],
            ["TextEffectCustom"] = ["Effect Controls", "Tuỳ chỉnh hiệu ứng", "效果设置"],
            ["TextEffectRoundness"] = ["Roundness", "Bo tròn", "圆角"],
            ["TextEffectSpread"] = ["Spread", "Trải rộng", "扩散"],
            ["TextEffectOpacity"] = ["Opacity", "Độ trong suốt", "透明度"],
            ["TextEffectShape"] = ["Shape", "Hình dạng", "形状"],
            ["TextEffectCurve"] = ["Curve", "Uốn cong", "弯曲"],
            ["TextEffectBlur"] = ["Blur", "Làm mờ", "模糊"],
            ["TextOpacity"] = ["Opacity", "Độ trong suốt", "透明度"],
            ["TextSpacing"] = ["Spacing", "Giãn cách", "间距"],
            ["TextLetterSpacing"] = ["Letter spacing", "Giãn cách chữ", "字间距"],
            ["TextLineSpacing"] = ["Line spacing", "Khoảng cách dòng", "行间距"],
            ["TextEffectCurveHint"] = ["Curve is saved and used by the advanced effect preview/render step.", "Uốn cong đang lưu thông số riêng để dùng cho bước render/preview nâng cao tiếp theo.", "弯曲参数会保存，并用于高级预览/渲染。"],
            ["TextEffectGold"] = ["Gold 3D", "Vàng 3D", "金色 3D"],
            ["TextEffectMetal"] = ["Metal", "Kim loại", "金属"],
            ["TextEffectDiamond"] = ["Diamond", "Kim cương", "钻石"],
            ["TextEffectStone"] = ["Ancient Stone", "Đá cổ", "古石"],
            ["TextEffectChrome"] = ["Chrome", "Chrome", "铬金属"],
            ["TextEffectIce"] = ["Ice", "Băng", "冰霜"],
            ["TextEffectLava"] = ["Lava", "Dung nham", "熔岩"],
            ["TextEffectEmerald"] = ["Emerald", "Ngọc lục bảo", "祖母绿"],
            ["TextEffectRuby"] = ["Ruby", "Hồng ngọc", "红宝石"],
            ["TextEffectCyber"] = ["Cyber", "Cyber", "赛博"],
            ["TextEffectCandy"] = ["Candy", "Kẹo", "糖果"],
            ["TextEffectEmboss"] = ["Emboss", "Nổi khối", "浮雕"],
            ["TextEffectEngrave"] = ["Engrave", "Khắc chìm", "雕刻"],
            ["TextEffectRoyal"] = ["Royal", "Hoàng gia", "皇家"],
            ["TextEffectHologram"] = ["Hologram", "Hologram", "全息"],
            ["TextEffectComic"] = ["Comic", "Comic", "漫画"],
            ["TextEffectNeonPink"] = ["Pink Neon", "Neon hồng", "粉色霓虹"],
            ["TextEffectBlueSteel"] = ["Blue Steel", "Thép xanh", "蓝钢"],
            ["TextEffectAncient"] = ["Ancient", "Cổ thạch", "古代石刻"],
            ["TextEffectCrystal"] = ["Crystal", "Pha lê", "水晶"],
            ["TextEffectSilver"] = ["Silver", "Bạc", "银色"],
            ["TextEffectFire"] = ["Fire", "Lửa", "火焰"],
            ["TextEffectGreenLit"] = ["Green Lit", "Green Lit", "绿色发光"],
            ["TextEffectRetro"] = ["Retro 70s", "Thập niên 70", "复古 70 年代"],
            ["TextEffectPastel"] = ["Pastel", "Pastel", "柔彩"],

            // Keys the update dialog and the opacity/spacing popups pass as plain literals.
            ["AddExe"] = ["Choose the launcher and game files to publish.", "Chọn file launcher và file game để phát hành.", "选择要发布的启动器和游戏文件。"],
            ["AddProject"] = ["Browse", "Chọn", "浏览"],
            ["AddProjectTooltip"] = ["Pick the file from this computer", "Chọn file trên máy này", "从本机选择文件"],
            ["CalleLinServerFtpSelectedMessage"] = ["Uploads go to the selected FTP hosting", "Tải lên hosting FTP đã chọn", "上传到所选的 FTP 主机"],
            ["CreateDesktopShortcutCheckBox"] = ["Create a Desktop shortcut", "Tạo lối tắt ngoài Desktop", "创建桌面快捷方式"],
            ["DefaultHostingFtpProfileEmptyMessage"] = ["No FTP hosting is set up yet", "Chưa cấu hình hosting FTP", "尚未配置 FTP 主机"],
            ["DesktopShortcutDontAskAgainText"] = ["Don't ask again", "Không hỏi lại", "不再询问"],
            ["DesktopShortcutDontAskAgainTextPlaceholder"] = ["Don't ask again checkbox text", "Nội dung checkbox không hỏi lại", "不再询问复选框文字"],
            ["DesktopShortcutNamePlaceholder"] = ["Desktop shortcut name", "Tên lối tắt ngoài Desktop", "桌面快捷方式名称"],
            ["DesktopShortcutNoButtonText"] = ["No", "Hủy", "取消"],
            ["DesktopShortcutNoButtonTextPlaceholder"] = ["Cancel button text", "Nội dung nút Hủy", "取消按钮文字"],
            ["DesktopShortcutPromptMessage"] = ["Do you want to create a Desktop shortcut for this Launcher?", "Bạn có muốn tạo lối tắt Launcher ngoài Desktop không?", "是否为此 Launcher 创建桌面快捷方式？"],
            ["DesktopShortcutPromptMessagePlaceholder"] = ["Message shown before creating the Desktop shortcut", "Nội dung hiển thị trước khi tạo lối tắt Desktop", "创建桌面快捷方式前显示的提示"],
            ["DesktopShortcutRunName"] = ["Agree button", "Nút Đồng Ý", "同意按钮"],
            ["DesktopShortcutYesButtonText"] = ["Yes", "Đồng Ý", "同意"],
            ["DesktopShortcutYesButtonTextPlaceholder"] = ["Agree button text", "Nội dung nút Đồng Ý", "同意按钮文字"],
            ["IgnoreWindowsDpiConfigurationCheckBox"] = ["Ignore the Windows DPI setting", "Bỏ qua cấu hình DPI của Windows", "忽略 Windows DPI 设置"],
            ["IgnoreWindowsDpiConfigurationDescription"] = ["The launcher keeps its designed size whatever the Windows scaling", "Launcher giữ kích thước thiết kế dù Windows phóng to", "无论 Windows 缩放如何，启动器保持设计尺寸"],
            ["LimitMainExeInstancesCheckBox"] = ["Limit how many game windows can be open", "Giới hạn số cửa sổ game được mở", "限制可打开的游戏窗口数"],
            ["MainExeLimitMessage"] = ["The maximum number of game windows is already open.", "Đã mở đủ số cửa sổ game cho phép.", "已达到允许打开的游戏窗口上限。"],
            ["MaxLauncherInstancesPlaceholder"] = ["Maximum number", "Số lượng tối đa", "最大数量"],
            ["MaxOpenLimitInstances"] = ["Maximum windows", "Số cửa sổ tối đa", "最大窗口数"],
            ["MaxOpenLimitMessage"] = ["Message when the limit is reached", "Thông báo khi vượt giới hạn", "达到上限时的提示"],
            ["MaxOpenLimitMessagePlaceholder"] = ["Message shown when too many game windows are open", "Nội dung hiển thị khi mở quá số cửa sổ game", "打开过多游戏窗口时显示的提示"],
            ["ProxyUpdateItem"] = ["Don't ask for the Desktop shortcut again", "Không hỏi lại về lối tắt Desktop", "不再询问桌面快捷方式"],
            ["RunGameAllowOtherCheckBox"] = ["Allow running several games at once", "Cho phép mở nhiều game cùng lúc", "允许同时运行多个游戏"],
            ["SelectServerRequiredMessage"] = ["Message when no server is selected", "Thông báo khi chưa chọn máy chủ", "未选择服务器时的提示"],
            ["SelectServerRequiredMessagePlaceholder"] = ["Please select a server.", "Vui lòng chọn máy chủ.", "请选择服务器。"],
            ["UpdateFlowModeClientlog"] = ["Show the update log", "Hiện nhật ký cập nhật", "显示更新日志"],
            ["UpdateFlowModeDescription"] = ["How the launcher brings the game up to date", "Cách launcher cập nhật game", "启动器更新游戏的方式"],
            ["UpdateFlowModeDirectLauncher"] = ["Update inside the launcher", "Cập nhật ngay trong launcher", "在启动器内更新"],
            ["UpdateFlowModeDownloadFromServer"] = ["Download the files from the server", "Tải file từ máy chủ", "从服务器下载文件"],
            ["UpdateFlowModeRunExternalProgram"] = ["Run an external update program", "Chạy chương trình cập nhật bên ngoài", "运行外部更新程序"],
            ["Uptextlauncher1"] = ["Launcher windows allowed", "Số launcher được mở", "允许的启动器窗口数"],
            ["Uptextpath"] = ["FTP hosting", "Hosting FTP", "FTP 主机"],
            ["buttonb"] = ["Browse launcher", "Chọn launcher", "浏览启动器"],
            ["chkBATLOG"] = ["Write a launcher log (log.txt)", "Ghi nhật ký launcher (log.txt)", "写入启动器日志 (log.txt)"],
            ["chkHideToTaskbarWithF12"] = ["Hide to the taskbar with F12", "Ẩn xuống thanh tác vụ bằng F12", "按 F12 隐藏到任务栏"],
            ["chkRunGameOnlyOnce"] = ["Close the launcher after starting the game", "Đóng launcher sau khi vào game", "启动游戏后关闭启动器"],
            ["chkShowOnlineServers"] = ["Show which servers are online", "Hiện máy chủ đang online", "显示在线服务器"],
            ["close"] = ["Close", "Đóng", "关闭"],
            ["export_client_button"] = ["Choose icon", "Chọn icon", "选择图标"],
            ["save"] = ["Save", "Lưu", "保存"],
            ["testconnection"] = ["Test connection", "Kiểm tra kết nối", "测试连接"],
            ["textFtumulauncherPatchExe"] = ["Where the launcher and its update are uploaded", "Nơi tải lên launcher và bản cập nhật", "启动器及其更新的上传位置"],
            ["textOnlineuploadset"] = ["Export first, then upload to the hosting", "Xuất trước rồi tải lên hosting", "先导出，再上传到主机"],
            ["textWebLauncherPatchExe"] = ["Launcher file", "File launcher", "启动器文件"],
            ["textWeblauncherMuEXE"] = ["Game exe path", "Đường dẫn exe game", "游戏 exe 路径"],
            ["textWeblauncherPCK"] = ["Upload path", "Đường dẫn tải lên", "上传路径"],
            ["textWindowA"] = ["Update and version management", "Quản lý cập nhật và phiên bản", "更新与版本管理"],
            ["textchossetoavater"] = ["Local folders of the launcher and the game", "Thư mục trên máy của launcher và game", "启动器和游戏的本地文件夹"],
            ["textexpath"] = ["Launcher folder", "Thư mục launcher", "启动器文件夹"],
            ["textexpath2"] = ["The folder the launcher is exported to", "Thư mục xuất launcher", "启动器导出到的文件夹"],
            ["textexpath3"] = ["Game folder", "Thư mục game", "游戏文件夹"],
            ["textexpath4"] = ["Local path", "Đường dẫn trên máy", "本地路径"],
            ["textftpmulaucherpck"] = ["Mirror hosting", "Hosting dự phòng", "备用主机"],
            ["textftpweblauncherpck"] = ["Upload to", "Tải lên", "上传到"],
            ["textonlinelauncher"] = ["Main hosting of the launcher", "Hosting chính của launcher", "启动器主主机"],
            ["textontoggle"] = ["Upload automatically after export", "Tự động tải lên sau khi xuất", "导出后自动上传"],
            ["textontoggle2"] = ["Clean the hosting folder before upload", "Xóa thư mục hosting trước khi tải lên", "上传前清理主机文件夹"],
            ["textweblanuchereditexe"] = ["Versions of the launcher", "Các phiên bản launcher", "启动器版本"],
            ["titleUpdateVersionManagement"] = ["Update and version management", "Quản lý cập nhật và phiên bản", "更新与版本管理"],
            ["uptextlauncher"] = ["Launcher behaviour", "Hành vi launcher", "启动器行为"],
            ["uptextlauncher2"] = ["What the launcher does on start and close", "Launcher làm gì khi mở và đóng", "启动器在启动和关闭时的行为"],
            ["uptexturelauncher"] = ["Status", "Trạng thái", "状态"],
            ["垂直翻转"] = ["Flip vertical", "Lật dọc", "垂直翻转"],
            ["字间距"] = ["Letter spacing", "Giãn chữ", "字间距"],
            ["水平翻转"] = ["Flip horizontal", "Lật ngang", "水平翻转"],
            ["行间距"] = ["Line spacing", "Giãn dòng", "行间距"],
            ["透明度"] = ["Opacity", "Độ trong suốt", "透明度"],

            ["UnsavedChangesPrompt"] = ["Do you want to save before closing?", "Bạn có muốn lưu lại trước khi đóng không?", "关闭前要先保存吗？"]
        };
        /// <summary>
        /// Returns the text for the key in the requested language. If the key is missing, the key
        /// itself is returned, so a missing entry shows up in the UI as its key name instead of
        /// throwing. A null key still throws from the dictionary.
        /// </summary>
        /// <summary>
        /// The editor's translator is this table under another name (the Translator alias): the
        /// shared instance and its lookups all end in T.
        /// </summary>
        public static Lang Shared() => Instance;

        /// <summary>
        /// Gives the same result as T for the same arguments, because it only forwards. A missing
        /// key and an out-of-range language behave exactly as they do in T, so any change to lookup
        /// behaviour belongs in T, not here.
        /// </summary>
        public string Translate(string key, EditorLanguage language) => T(key, language);

        /// <summary>
        /// A one-letter forwarding name for T. Calls through A, Translate, GetText or T return
        /// identical strings for the same key and language, since none of them adds any logic of
        /// its own.
        /// </summary>
        public string A(string key, EditorLanguage language) => T(key, language);

        /// <summary>
        /// Forwards to T like the other two aliases. Example: GetText("Export", language) returns
        /// "Export", "Xuất" or "导出" when the language's integer value is 0, 1 or 2.
        /// </summary>
        public string GetText(string key, EditorLanguage language) => T(key, language);

        /// <summary>
        /// The one lookup that every public name ends in. It makes a single TryGetValue probe and
        /// then reads the slot at the language's underlying integer. It does no trimming or case
        /// folding and never falls back to another language. Strings come back exactly as stored,
        /// so entries such as SelectedSizeFormat still carry composite format slots for the caller
        /// to fill. For example, formatting the first slot with 12.34 and 80 gives "W: 12.3 | H:
        /// 80", because the 0.# pattern keeps at most one decimal and drops it when it is zero.
        /// </summary>
        public string T(string key, EditorLanguage language)
        {
            // The enum cast becomes the array index directly: value 0 reads the first string, 1
            // the second and 2 the third. The arrays in this table hold three strings, so a value
            // below 0 or above 2 throws IndexOutOfRangeException rather than falling back. Filter
            // entries such as ImageFileFilter go back unchanged in description|pattern pairs. A
            // translation that breaks that pairing would make a file dialog's Filter setter reject
            // it.
            return _texts.TryGetValue(key, out var values) ? values[(int)language] : key;
        }

        /// <summary>
        /// Reads the text as if each character were one Windows-1252 byte of UTF-8 data and decodes
        /// it again, repeating while marker characters remain. Up to four rounds run, so each round
        /// can undo one layer of repeated wrong decoding. The result depends only on the argument:
        /// the method reads no field and changes none.
        /// </summary>
        private static string RepairMojibake(string text)
        {
            // Null and empty input are returned as they are, so null gives null back instead of
            // failing in the character scan. An empty string comes back as the same empty string.
            if (string.IsNullOrEmpty(text))
                return text;

            // current always holds the last accepted text. A round that fails or changes nothing
            // leaves it as it was, so the caller receives the furthest good result reached.
            string current = text;
            // The cap of four bounds the work. The check runs before each conversion and not after
            // the last one, so text that still looks marked after the fourth conversion is
            // returned without a fifth check.
            for (int i = 0; i < 4; i++)
            {
                // The marker test comes before every conversion. Text such as "Save" leaves on the
                // first pass with no conversion at all, and the very same string instance is
                // returned.
                if (!LooksLikeMojibake(current))
                    break;

                // The round is wrapped so that an exception in either conversion step ends the
                // repair instead of reaching the caller. The text from the previous round is kept.
                try
                {
                    // Two steps run here. GetWindows1252Bytes produces exactly one byte per UTF-16
                    // character, and Encoding.UTF8 then decodes those bytes. The default UTF8
                    // decoder puts a replacement character where a byte run is not valid UTF-8,
                    // and characters with no byte mapping arrive as '?'. A five-character input
                    // gives a five-byte array, and the decoded text can be shorter when several
                    // bytes form one UTF-8 sequence.
                    string repaired = Encoding.UTF8.GetString(GetWindows1252Bytes(current));
                    // If a round produces identical text, every later round would produce the same
                    // output, because the conversion is deterministic, so the loop stops. The
                    // ordinal comparison counts only an exact character-for-character match as
                    // unchanged.
                    if (string.Equals(repaired, current, StringComparison.Ordinal))
                        break;
                    // Only a changed result is adopted. The next pass tests it for marker
                    // characters again before converting.
                    current = repaired;
                }
                catch
                {
                    // Breaking here returns the last good current. The exception is discarded and
                    // not reported anywhere.
                    break;
                }
            }

            // The result is either the input itself or the output of between one and four
            // conversion rounds.
            return current;
        }

        /// <summary>
        /// Decides whether a conversion round is worth trying by scanning for any character whose
        /// UTF-16 code equals one of nine listed values. Only code units are compared. Ordinary
        /// text that contains one of those characters therefore counts as marked, and garbled text
        /// without any of them is left alone.
        /// </summary>
        private static bool LooksLikeMojibake(string text)
        {
            // The scan stops at the first hit, so its cost grows only with the characters before
            // that hit. An empty string has no characters and gives false.
            foreach (char ch in text)
            {
                // Widening the char to int turns each test into a plain integer comparison of the
                // UTF-16 code unit against the hex constants.
                int value = ch;
                // The nine values are tested one by one, and their order does not matter because
                // any single match returns true. Half of a surrogate pair can never match, since
                // those codes lie far above every listed value.
                if (value == 0xC2 ||
                    value == 0xC3 ||
                    value == 0xC4 ||
                    value == 0xC6 ||
                    value == 0xC5 ||
                    value == 0xE5 ||
                    value == 0xE6 ||
                    value == 0xE7 ||
                    value == 0xE8)
                    return true;
            }

            // Reached only when no character matched. RepairMojibake then stops before converting
            // anything in that round and returns its current text.
            return false;
        }

        /// <summary>
        /// Builds a byte array the same length as the string, one byte per UTF-16 code unit, by
        /// asking GetWindows1252Byte about each character in order. A character outside both 0–0xFF
        /// and the switch list becomes '?', so the conversion loses information but never fails for
        /// lack of a mapping. A surrogate pair, for example, becomes two '?' bytes.
        /// </summary>
        private static byte[] GetWindows1252Bytes(string text)
        {
            // The length equals text.Length because each code unit maps to exactly one byte. An
            // empty string gives an empty array, and the loop below fills every other position.
            var bytes = new byte[text.Length];
            // Position i in the array matches position i in the string. This keeps the byte order
            // that the UTF-8 decode in RepairMojibake relies on.
            for (int i = 0; i < text.Length; i++)
                bytes[i] = GetWindows1252Byte(text[i]);
            // A new array is allocated on each call, so the caller owns it and may change it
            // freely.
            return bytes;
        }

        /// <summary>
        /// Maps one character to one byte. Codes 0 to 0xFF keep their own value, 27 listed
        /// characters above that get a byte from the switch, and everything else becomes '?'.
        /// Examples: 'A' gives 0x41, '€' gives 0x80 and '中' gives 0x3F.
        /// </summary>
        private static byte GetWindows1252Byte(char value)
        {
            // The range test runs first, so the switch below only ever sees characters above 0xFF.
            // A character whose code is 0x81, 0x8D, 0x8F, 0x90 or 0x9D passes through here
            // unchanged. This branch is the only way those five bytes, which the switch never
            // produces, can appear in the output.
            if (value <= 0xFF)
                return (byte)value;

            // Each label pairs one character above 0xFF with a byte from 0x80 to 0x9F, and no two
            // labels share a byte. The discard arm returns (byte)'?', which is 0x3F, for any other
            // character, so this lookup never throws. GetWindows1252Bytes has no other source of
            // bytes, so adding a mapping means adding a label here.
            return value switch
            {
                '€' => 0x80,
                '‚' => 0x82,
                'ƒ' => 0x83,
                '„' => 0x84,
                '…' => 0x85,
                '†' => 0x86,
                '‡' => 0x87,
                'ˆ' => 0x88,
                '‰' => 0x89,
                'Š' => 0x8A,
                '‹' => 0x8B,
                'Œ' => 0x8C,
                'Ž' => 0x8E,
                '‘' => 0x91,
                '’' => 0x92,
                '“' => 0x93,
                '”' => 0x94,
                '•' => 0x95,
                '–' => 0x96,
                '—' => 0x97,
                '˜' => 0x98,
                '™' => 0x99,
                'š' => 0x9A,
                '›' => 0x9B,
                'œ' => 0x9C,
                'ž' => 0x9E,
                'Ÿ' => 0x9F,
                _ => (byte)'?'
            };
        }
    }
}
