/*
 * Exposes the shared Translator instance through a static accessor.
 */
namespace LauncherSupport;

public sealed class ResolverAccess
{
    public static Translator Instance()
    {
        return Translator.Shared();
    }
}
