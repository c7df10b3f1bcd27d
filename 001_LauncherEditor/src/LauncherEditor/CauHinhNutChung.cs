/*
 * Builds the default data for a new button and keeps a button's kind consistent with its action.
 * ApDungLoaiHienThi first normalises the kind. It then lets GioiHanLoaiNutTheoHanhDong force
 * Standard or Image for the actions that ChiChoNutBam reports. Only after that does it derive
 * Type, the image-background flag and the visual source from the resulting kind.
 */
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

/// <summary>
/// Helper chung cho cấu hình nút.
/// </summary>
internal static class CauHinhNutChung
{
    /// <summary>
    /// Null text becomes empty. The colours match the fallbacks in ButtonShapeVisualFactory's brush
    /// methods, and with a border thickness of 0 no stroke is drawn until the value is raised.
    /// </summary>
    public static LauncherElementData TaoDuLieuMacDinh(string text)
    {
        return new LauncherElementData
        {
            Type = LauncherElementType.Button,
            ButtonKind = "Standard",
            ButtonRole = "Custom",
            Text = text ?? string.Empty,
            FontFamily = "Segoe UI",
            FontSize = 16,
            Foreground = "#FFFFFF",
            Background = "#0E8BD8",
            BackgroundSecondary = "#35B8FF",
            CornerRadius = 6,
            ButtonVisualSource = "Shape",
            ButtonShapeKind = "RoundedRectangle",
            ButtonFillMode = "Solid",
            ButtonBorderMode = "Solid",
            ButtonBorderColor = "#0B5F9A",
            ButtonBorderSecondary = "#6EC7FF",
            ButtonBorderThickness = 0,
            TextAlignment = "Center",
            ButtonAction = "None",
            ButtonWindowTitle = string.Empty,
            ButtonWindowContent = string.Empty,
            UpdateLauncherAutomatically = false,
            UpdateLauncherWithButton = false,
            UpdateGameWithButton = true,
            UpdateVisibilityMode = "Always",
            ButtonIdleEffect = "None",
            HoverEffect = "Glow",
            ClickEffect = "Press",
            GroupName = string.Empty,
            GroupState = string.Empty,
            ButtonTargetGroup = string.Empty,
            ButtonTargetState = string.Empty,
            RequireUpdateBeforeAction = false,
            SelectOptions = "Option 1|Option 2|Option 3",
            X = 980,
            Y = 620,
            Width = 180,
            Height = 46
        };
    }

    /// <summary>
    /// Matching is case-sensitive, so null, "image" or any unknown kind becomes Standard.
    /// </summary>
    public static string ChuanHoaLoaiNut(string kind) => kind switch
    {
        "Image" => "Image",
        "Checkbox" => "Checkbox",
        "Select" => "Select",
        "Input" => "Input",
        "Group" => "Group",
        _ => "Standard"
    };

    /// <summary>
    /// Unknown, null or differently cased visibility modes become Always.
    /// </summary>
    public static string ChuanHoaAnHien(string mode) => mode switch
    {
        "ShowWithStartButton" => "ShowWithStartButton",
        "OnlyWhenUpdateRequired" => "OnlyWhenUpdateRequired",
        "HideWhenUpdateRequired" => "HideWhenUpdateRequired",
        "AlwaysHidden" => "AlwaysHidden",
        _ => "Always"
    };

    /// <summary>
    /// Normalising comes before the limit check so that it compares exact strings. For example,
    /// kind Checkbox with action OpenUrl becomes Standard, then gets Type Button and source Shape.
    /// Kind Group with an action outside the list keeps Group, Type Group and source Image. Input
    /// returns early with source Shape and no image background.
    /// </summary>
    public static void ApDungLoaiHienThi(LauncherElementData data)
    {
        data.ButtonKind = ChuanHoaLoaiNut(data.ButtonKind);
        GioiHanLoaiNutTheoHanhDong(data);
        if (data.ButtonKind == "Input")
        {
            data.Type = LauncherElementType.Input;
            data.UseImageBackground = false;
            data.ButtonVisualSource = "Shape";
            return;
        }

        data.Type = data.ButtonKind == "Group" ? LauncherElementType.Group : LauncherElementType.Button;
        data.UseImageBackground = data.ButtonKind is "Image" or "Group";
        data.ButtonVisualSource = data.UseImageBackground ? "Image" : "Shape";

        if (data.ButtonKind == "Group")
        {
            data.GroupName ??= string.Empty;
            data.GroupState ??= string.Empty;
        }
    }

    /// <summary>
    /// True for role Start or for any listed action, compared ignoring case; a null role and a null
    /// action give false.
    /// </summary>
    public static bool ChiChoNutBam(string role, string action)
    {
        return string.Equals(role, "Start", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "StartGame", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "OpenUrl", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "RunProgram", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "OpenWindow", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "OpenSettings", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "UpdateWorkflow", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "SelectServer", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "SwitchGroupState", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "SaveSettings", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "CloseSettings", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "CloseLauncher", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(action, "MinimizeLauncher", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The early return applies only when the kind is Input and Type is already Input. An Input
    /// kind whose Type is still Button, with a listed action, becomes Standard. For listed actions,
    /// Image stays Image and every other kind, Group included, becomes Standard.
    /// </summary>
    public static void GioiHanLoaiNutTheoHanhDong(LauncherElementData data)
    {
        if (data.ButtonKind == "Input" && data.Type == LauncherElementType.Input)
        {
            return;
        }

        if (!ChiChoNutBam(data.ButtonRole, data.ButtonAction))
        {
            return;
        }

        data.ButtonKind = data.ButtonKind == "Image" ? "Image" : "Standard";
    }
}
