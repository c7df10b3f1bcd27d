using System.Windows.Controls;
using System.Windows;

namespace LauncherSupport
{
    /// <summary>
    /// Carries every control a button editor needs plus the button's handler key, role and action;
    /// all members are required, so an instance cannot exist with any of them unset.
    /// </summary>
    internal sealed class ButtonControls
    {
        public required ComboBox NameCombo { init; get; }
        public required ComboBox TypeCombo { init; get; }
        public required ComboBox RoleCombo { init; get; }
        public required TextBox ValueBox { init; get; }
        public required ComboBox CategoryCombo { init; get; }
        public required TextBox DetailBox { init; get; }
        public required UIElement RoleLabel { init; get; }
        public required UIElement RoleHint { init; get; }
        public required TextBox ArgumentBox { init; get; }
        public required ComboBox ArgumentCombo { init; get; }
        public required ComboBox FirstCombo { init; get; }
        public required ComboBox SecondCombo { init; get; }
        public required ComboBox ThirdCombo { init; get; }
        public required ComboBox FourthCombo { init; get; }
        public required TextBox ArgumentTextBox { init; get; }
        public required TextBox ExtraArgumentTextBox { init; get; }
        public required TextBox PathTextBox { init; get; }
        public required TextBox IconPathTextBox { init; get; }
        public required TextBox LabelTextBox { init; get; }
        public required ComboBox ModeCombo { init; get; }
        public required ComboBox TargetCombo { init; get; }
        public required CheckBox ShowCheckBox { init; get; }
        public required CheckBox EnabledCheckBox { init; get; }
        public required CheckBox ConfirmCheckBox { init; get; }
        public required CheckBox HiddenCheckBox { init; get; }
        public required TextBox NoteTextBox { init; get; }
        public required CheckBox PinnedCheckBox { init; get; }
        public required TextBox OrderTextBox { init; get; }
        public required TextBox WidthTextBox { init; get; }
        public required CheckBox CompactCheckBox { init; get; }
        public required TextBox HeightTextBox { init; get; }
        public required TextBox OffsetTextBox { init; get; }
        public required TextBox XTextBox { init; get; }
        public required TextBox YTextBox { init; get; }
        /// <summary>
        /// These three strings are fixed at construction, so a role or action change needs a new
        /// instance before panels built from it reflect the change.
        /// </summary>
        public required string HandlerKey { init; get; }
        /// <summary>
        /// Passed through as given; ButtonRoleManager resolves it, falling back to the default
        /// layout when it names no known role.
        /// </summary>
        public required string ButtonRole { init; get; }
        public required string ButtonAction { init; get; }
    }
}
