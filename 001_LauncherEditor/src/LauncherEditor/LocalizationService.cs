/*
 * Exposes the shared Lang instance under the LocalizationService name.
 */
namespace LauncherEditor
{
    public sealed class LocalizationService
    {
        public static Lang Instance => Lang.Instance;
    }
}
