using System.Windows.Controls;

namespace LauncherEditor;

using LauncherSupport;

/// <summary>
/// Thin adapter that unpacks the action-related controls from a ButtonControls and hands them to
/// the role manager.
/// </summary>
internal sealed class ButtonActionPanel
{
    private readonly ButtonRoleManager roleManager;

    public ButtonActionPanel(ButtonRoleManager manager)
    {
        roleManager = manager;
    }

    public Border Build(ButtonControls context)
    {
        return roleManager.BuildButtonBorder(context.ButtonRole, context.ButtonAction, context.RoleCombo, context.ArgumentTextBox, context.ExtraArgumentTextBox, context.PathTextBox, context.IconPathTextBox, context.LabelTextBox, context.ModeCombo, context.ShowCheckBox, context.EnabledCheckBox, context.ConfirmCheckBox, context.HiddenCheckBox);
    }
}
