using LauncherSupport;
using Xunit;

namespace LauncherEditor.Tests;

public class FilePathsTests
{
    [Fact]
    public void ResolveFile_FindsRelativePathWhateverItsCase()
    {
        string root = Path.Combine(Path.GetTempPath(), "editor-paths-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Assets"));
        string file = Path.Combine(root, "Assets", "Logo.png");
        File.WriteAllText(file, "x");
        try
        {
            Assert.Equal(file, FilePaths.ResolveFile(" Assets/Logo.png ", root));
            Assert.Equal(file, FilePaths.ResolveFile("assets/LOGO.PNG", root));
            Assert.Null(FilePaths.ResolveFile("assets/missing.png", root));
            Assert.Null(FilePaths.ResolveFile("  ", root));
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }
}
