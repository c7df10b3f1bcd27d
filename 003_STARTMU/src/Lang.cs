using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace START_MU
{
    /// <summary>
    /// The tool's UI texts in Vietnamese (vi), English (en) and Chinese (zh), the language in use
    /// and the Setting.ini reader the other classes share.
    /// </summary>
    internal static class Lang
    {
        private static readonly string IniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.ini");

        // Each entry holds the vi, en and zh text in that order.
        private static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Account", new[] { "Tài khoản", "Account", "账号" } },
            { "AccountCharacterBlock", new[] { "Khóa tài khoản / nhân vật", "Account / character block", "封锁账号 / 角色" } },
            { "AccountDatabase", new[] { "Database tài khoản", "Account database", "账号数据库" } },
            { "AccountInfo", new[] { "THÔNG TIN TÀI KHOẢN", "ACCOUNT INFO", "账号信息" } },
            { "Add", new[] { "Thêm", "Add", "添加" } },
            { "AntihackDeepScan", new[] { "Quét sâu", "Deep scan", "深度扫描" } },
            { "AntihackException", new[] { "Ngoại lệ antihack", "Antihack exception", "反外挂例外" } },
            { "AntihackExceptionAccount", new[] { "Tài khoản", "Account", "账号" } },
            { "AntihackExceptionCharacter", new[] { "Nhân vật", "Character", "角色" } },
            { "AntihackExceptionEmpty", new[] { "Nhập giá trị ngoại lệ.", "Enter an exception value.", "请输入例外值。" } },
            { "AntihackExceptionHwid", new[] { "Mã phần cứng", "Hardware code", "硬件码" } },
            { "AntihackExceptionIp", new[] { "IP", "IP", "IP" } },
            { "AntihackExceptionUpdated", new[] { "Đã cập nhật ngoại lệ.", "Exception updated.", "例外已更新。" } },
            { "AntihackOpenAppScan", new[] { "Quét ứng dụng đang mở", "Open application scan", "运行程序扫描" } },
            { "AntihackVirtualMachine", new[] { "Máy ảo", "Virtual machine", "虚拟机" } },
            { "AntihackVirtualMachineHardware", new[] { "Phần cứng", "Hardware", "硬件" } },
            { "AntihackVirtualMachineScan", new[] { "Quét máy ảo", "Virtual machine scan", "虚拟机扫描" } },
            { "AntihackVirtualMachineSoftware", new[] { "Phần mềm", "Software", "软件" } },
            { "AutoBackup", new[] { "Tự động sao lưu", "Auto backup", "自动备份" } },
            { "AutoConnect", new[] { "Tự động kết nối", "Auto connect", "自动连接" } },
            { "AutoRecordViolationVideo", new[] { "Tự động quay video vi phạm", "Auto record violation video", "自动录制违规视频" } },
            { "AutoStartGs", new[] { "Tự động bật GS", "Auto start GS", "自动启动 GS" } },
            { "BlockAccount", new[] { "Khóa tài khoản", "Block account", "封锁账号" } },
            { "BlockCharacter", new[] { "Khóa nhân vật", "Block character", "封锁角色" } },
            { "BlockList", new[] { "Danh sách khóa", "Block list", "封锁列表" } },
            { "BlockedStatus", new[] { "Đã khóa", "Blocked", "已封锁" } },
            { "Cancel", new[] { "Hủy", "Cancel", "取消" } },
            { "Character", new[] { "Nhân vật", "Character", "角色" } },
            { "ChooseSaveFolder", new[] { "Chọn thư mục lưu", "Choose a save folder", "选择保存文件夹" } },
            { "ConnectDatabase", new[] { "Kết nối", "Connect", "连接" } },
            { "ConnectFail", new[] { "Kết nối thất bại", "Connection failed", "连接失败" } },
            { "ConnectOk", new[] { "Kết nối thành công", "Connected", "连接成功" } },
            { "Cycle", new[] { "Chu kỳ", "Cycle", "周期" } },
            { "Delete", new[] { "Xóa", "Delete", "删除" } },
            { "DetectedTime", new[] { "Thời gian phát hiện", "Detected at", "检测时间" } },
            { "DialogOk", new[] { "Đồng ý", "OK", "确定" } },
            { "Edit", new[] { "Sửa", "Edit", "编辑" } },
            { "Error", new[] { "Lỗi", "Error", "错误" } },
            { "ErrorNotice", new[] { "Thông báo lỗi", "Error notice", "错误通知" } },
            { "Fixed", new[] { "Cố định", "Fixed", "固定" } },
            { "FraudDetect", new[] { "Phát hiện gian lận", "Fraud detection", "作弊检测" } },
            { "FromDate", new[] { "Từ ngày", "From", "开始日期" } },
            { "HardwareCode", new[] { "Mã phần cứng", "Hardware code", "硬件码" } },
            { "HourEach", new[] { "giờ / lần", "hours each", "小时/次" } },
            { "HourShort", new[] { "giờ", "h", "时" } },
            { "IgnoreWindowsDpiConfiguration", new[] { "Bỏ qua cấu hình DPI của Windows", "Ignore Windows DPI configuration", "忽略 Windows DPI 设置" } },
            { "Language", new[] { "Ngôn ngữ", "Language", "语言" } },
            { "Loading", new[] { "Đang tải...", "Loading...", "加载中..." } },
            { "MaintenanceSchedule", new[] { "Lịch bảo trì", "Maintenance schedule", "维护计划" } },
            { "MasterTool", new[] { "Tool chính", "Master tool", "主工具" } },
            { "MinuteShort", new[] { "phút", "min", "分" } },
            { "Monthly", new[] { "Hàng tháng", "Monthly", "每月" } },
            { "Notice", new[] { "Thông báo", "Notice", "通知" } },
            { "OffAt", new[] { "Tắt lúc", "Off at", "关闭时间" } },
            { "OnAt", new[] { "Bật lúc", "On at", "开启时间" } },
            { "OrderNumber", new[] { "STT", "No.", "序号" } },
            { "Password", new[] { "Mật khẩu", "Password", "密码" } },
            { "Port", new[] { "Cổng", "Port", "端口" } },
            { "Save", new[] { "Lưu", "Save", "保存" } },
            { "SaveFolder", new[] { "Thư mục lưu", "Save folder", "保存文件夹" } },
            { "SaveOk", new[] { "Đã lưu.", "Saved.", "已保存。" } },
            { "Search", new[] { "Tìm kiếm", "Search", "搜索" } },
            { "SecondShort", new[] { "giây", "s", "秒" } },
            { "ServerIp", new[] { "IP máy chủ", "Server IP", "服务器 IP" } },
            { "SettingDatabase", new[] { "THÔNG TIN KẾT NỐI DATABASE", "DATABASE CONNECTION", "数据库连接" } },
            { "SettingSave", new[] { "LƯU CÀI ĐẶT", "SAVE SETTINGS", "保存设置" } },
            { "SettingSystem", new[] { "THIẾT LẬP HỆ THỐNG", "SYSTEM SETTINGS", "系统设置" } },
            { "StartupWithWindows", new[] { "Khởi động cùng Windows", "Start with Windows", "开机启动" } },
            { "SubTool", new[] { "Tool phụ", "Sub tool", "副工具" } },
            { "Success", new[] { "Thành công", "Success", "成功" } },
            { "TitleMu", new[] { "Tên máy chủ", "Server title", "服务器名称" } },
            { "ToDate", new[] { "Đến ngày", "To", "结束日期" } },
            { "Type", new[] { "Loại", "Type", "类型" } },
            { "UnlockIp", new[] { "Mở khóa", "Unlock", "解锁" } },
            { "Update", new[] { "Cập nhật", "Update", "更新" } },
            { "UpdateMasterOk", new[] { "Đã cập nhật cài đặt (tool chính khởi động cùng Windows).", "Settings updated (master tool starts with Windows).", "设置已更新（主工具开机启动）。" } },
            { "UpdateOk", new[] { "Đã cập nhật cài đặt.", "Settings updated.", "设置已更新。" } },
            { "UpdatedAt", new[] { "Cập nhật lúc", "Updated at", "更新时间" } },
            { "User", new[] { "Người dùng", "User", "用户" } },
            { "Value", new[] { "Giá trị", "Value", "值" } },
            { "View", new[] { "Xem", "View", "查看" } },
            { "Violation", new[] { "Vi phạm", "Violations", "违规" } },
            { "ViolationBlockAccount", new[] { "Khóa tài khoản khi vượt mức", "Block the account past the limit", "超限封锁账号" } },
            { "ViolationLog", new[] { "Nhật ký vi phạm", "Violation log", "违规日志" } },
            { "ViolationSoftware", new[] { "Phần mềm vi phạm", "Software", "违规软件" } },
            { "ViolationTotal", new[] { "Tổng", "Total", "总数" } },
            { "ViolationType", new[] { "Loại vi phạm", "Violation type", "违规类型" } },
            { "ViolationVideoConfig", new[] { "Cấu hình video vi phạm", "Violation video settings", "违规视频设置" } },
            { "ViolationVideoCooldown", new[] { "Giãn cách (phút)", "Cooldown (minutes)", "间隔（分钟）" } },
            { "ViolationVideoDuration", new[] { "Thời lượng (giây)", "Duration (seconds)", "时长（秒）" } },
            { "ViolationWarning", new[] { "Cảnh báo vi phạm", "Violation warning", "违规警告" } },
            { "ViolationWarningAll", new[] { "Tất cả", "All", "全部" } },
            { "ViolationWarningBlockConfig", new[] { "Cấu hình khóa", "Block settings", "封锁设置" } },
            { "ViolationWarningCount", new[] { "Số lần", "Count", "次数" } },
            { "ViolationWarningInterval", new[] { "Trong (giây)", "Within (seconds)", "时间内（秒）" } },
            { "ViolationWarningSoftware", new[] { "Phần mềm", "Software", "软件" } },
            { "ViolationWarningVirtualMachine", new[] { "Máy ảo", "Virtual machine", "虚拟机" } },
            { "VipAccessMode", new[] { "Kiểu truy cập", "Access mode", "访问模式" } },
            { "VipAddGroup", new[] { "Thêm nhóm", "Add group", "添加分组" } },
            { "VipDefaultPackage", new[] { "Gói mặc định", "Default package", "默认套餐" } },
            { "VipDuplicateIdentity", new[] { "IP hoặc mã phần cứng đã tồn tại.", "The IP or hardware code already exists.", "IP 或硬件码已存在。" } },
            { "VipExpiresAt", new[] { "Hết hạn", "Expires at", "到期时间" } },
            { "VipGroup", new[] { "Nhóm", "Group", "分组" } },
            { "VipGroupName", new[] { "Tên nhóm", "Group name", "分组名称" } },
            { "VipHardwareCode", new[] { "Mã phần cứng", "Hardware code", "硬件码" } },
            { "VipHardwareCount", new[] { "Số máy", "Hardware count", "设备数" } },
            { "VipIp", new[] { "IP", "IP", "IP" } },
            { "VipIpCount", new[] { "Số IP", "IP count", "IP 数" } },
            { "VipLimit", new[] { "Giới hạn", "Limit", "限制" } },
            { "VipLogin", new[] { "Đăng nhập VIP", "VIP login", "VIP 登录" } },
            { "VipLoginSubtitle", new[] { "Quản lý IP và mã phần cứng được vào game", "IPs and hardware codes allowed into the game", "管理允许进入游戏的 IP 和硬件码" } },
            { "VipManual", new[] { "Nhập tay", "Manual", "手动" } },
            { "VipOnlineCount", new[] { "Đang online", "Online", "在线" } },
            { "VipRegisteredAt", new[] { "Ngày đăng ký", "Registered at", "注册时间" } },
            { "VipSearch", new[] { "Tìm", "Find", "查找" } },
            { "VipSearchHardwareCode", new[] { "Mã phần cứng", "Hardware code", "硬件码" } },
            { "VipSearchIp", new[] { "IP", "IP", "IP" } },
            { "VipStatus", new[] { "Trạng thái", "Status", "状态" } },
            { "VipUseDays", new[] { "Số ngày dùng", "Days of use", "使用天数" } },
            { "VipUseHardwareCode", new[] { "Dùng mã phần cứng", "Use hardware code", "使用硬件码" } },
            { "VipUseIp", new[] { "Dùng IP", "Use IP", "使用 IP" } },
            // Form1's two pages.
            { "TabConnect", new[] { "Kết nối", "Connect", "连接" } },
            { "TabSetting", new[] { "Cài đặt", "Settings", "设置" } },
        };

        private static readonly string[][] Days =
        {
            new[] { "Thứ 2", "Thứ 3", "Thứ 4", "Thứ 5", "Thứ 6", "Thứ 7", "Chủ nhật" },
            new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" },
            new[] { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" },
        };

        /// <summary>
        /// The language in use: vi, en or zh. It starts from Setting.ini [System] Language.
        /// </summary>
        public static string Current { get; private set; } = ToStoredCode(ReadIni("System", "Language", "vi"));

        public static string T(string key)
        {
            string[] values;
            if (key != null && Texts.TryGetValue(key, out values))
                return values[Index()];
            return key ?? "";
        }

        /// <summary>
        /// Monday to Sunday in the current language; the combo index is what Setting.ini stores.
        /// </summary>
        public static string[] DayNames()
        {
            return (string[])Days[Index()].Clone();
        }

        public static string ReadIni(string section, string key, string defaultValue)
        {
            return Utf8Ini.ReadValue(IniPath, section, key, defaultValue);
        }

        public static void SetLanguage(string lang)
        {
            Current = ToStoredCode(lang);
        }

        /// <summary>
        /// Normalises a language code to vi, en or zh; cn, zh-cn and chinese mean zh, and anything
        /// unknown means vi.
        /// </summary>
        public static string ToStoredCode(string lang)
        {
            string value = (lang ?? "").Trim().ToLowerInvariant();
            if (value == "zh" || value == "cn" || value == "zh-cn" || value == "chinese") return "zh";
            if (value == "en") return "en";
            return "vi";
        }

        public static Font UiFont()
        {
            return UiFont(9f, FontStyle.Regular);
        }

        public static Font UiFont(float size)
        {
            return UiFont(size, FontStyle.Regular);
        }

        public static Font UiFont(float size, FontStyle style)
        {
            return new Font(Current == "zh" ? "Microsoft YaHei" : "Segoe UI", size, style);
        }

        private static int Index()
        {
            return Current == "en" ? 1 : Current == "zh" ? 2 : 0;
        }
    }
}
