using System;
using System.IO;
using SylaRia;
using Xunit;

namespace LauncherRuntime472.Tests
{
    public class PluginDatSeasonGuardTests
    {
        [Fact]
        public void MissingDirectoryOrFile_IsRefused()
        {
            string error;
            Assert.False(PluginDatSeasonGuard.ValidatePluginDatInDirectory("", out error));
            Assert.Equal("Launcher directory is empty.", error);

            string dir = Path.Combine(Path.GetTempPath(), "guard-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Assert.False(PluginDatSeasonGuard.ValidatePluginDatInDirectory(dir, out error));
                Assert.Equal("plugin.dat not found.", error);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
