using System.Windows.Controls;

namespace LauncherEditor;

/// <summary>
/// The edit controls TrinhTaoBangChinhSuaNut builds for one button, wired to its data, with the
/// button's normalized kind, role and action; the button panels lay them out.
/// </summary>
internal sealed class BangChinhSuaNut
{
    public ComboBox RoleBox { get; init; } = null!;
    public ComboBox DisplayModeBox { get; init; } = null!;
    public ComboBox RoleActionBox { get; init; } = null!;
    public TextBox ContentBox { get; init; } = null!;
    public ComboBox FontComboBox { get; init; } = null!;
    public TextBox FontSizeBox { get; init; } = null!;
    public StackPanel TextColorField { get; init; } = null!;
    public StackPanel BackgroundField { get; init; } = null!;
    public TextBox CornerBox { get; init; } = null!;
    public ComboBox AlignBox { get; init; } = null!;
    public ComboBox IdleEffectBox { get; init; } = null!;
    public ComboBox HoverCategoryBox { get; init; } = null!;
    public ComboBox HoverBox { get; init; } = null!;
    public ComboBox ClickBox { get; init; } = null!;
    public TextBox LinkBox { get; init; } = null!;
    public TextBox WindowTitleBox { get; init; } = null!;
    public TextBox WindowContentBox { get; init; } = null!;
    public TextBox TargetGroupBox { get; init; } = null!;
    public TextBox TargetStateBox { get; init; } = null!;
    public ComboBox ServerBox { get; init; } = null!;
    public ComboBox VisibilityBox { get; init; } = null!;
    public CheckBox RequireUpdateCheck { get; init; } = null!;
    public CheckBox UpdateLauncherAutoCheck { get; init; } = null!;
    public CheckBox UpdateLauncherWithButtonCheck { get; init; } = null!;
    public CheckBox UpdateGameWithButtonCheck { get; init; } = null!;
    public TextBox SelectOptionsBox { get; init; } = null!;
    public CheckBox CheckedStateCheck { get; init; } = null!;
    public TextBox GroupNameBox { get; init; } = null!;
    public TextBox StateNameBox { get; init; } = null!;
    public CheckBox DefaultStateCheck { get; init; } = null!;
    public TextBox XBox { get; init; } = null!;
    public TextBox YBox { get; init; } = null!;
    public TextBox WidthBox { get; init; } = null!;
    public TextBox HeightBox { get; init; } = null!;
    public string ButtonKind { get; init; } = string.Empty;
    public string SelectedRole { get; init; } = string.Empty;
    public string SelectedAction { get; init; } = string.Empty;
}
