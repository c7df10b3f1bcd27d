/*
 * Holds one mutable string that each new instance starts from a string-table value.
 */
namespace LauncherSupport;

internal sealed class SettingHolder
{
    public string Value { get; set; } = Localization.StringTable.eK();
}
