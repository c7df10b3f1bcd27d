using System.Drawing;
using System.Reflection;

namespace SOLRAVIK.Properties
{
    /// <summary>
    /// The embedded resources; logo.ico is a plain placeholder icon.
    /// </summary>
    internal static class Resources
    {
        internal static Icon logo
        {
            get
            {
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SOLRAVIK.Properties.logo.ico"))
                    return new Icon(stream);
            }
        }
    }
}
