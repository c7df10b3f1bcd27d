using LauncherEditor;
using LauncherSupport;
using Xunit;

namespace LauncherEditor.Tests;

public class NormalizerTests
{
    private static LauncherElementData ServerButton(double x, double y, int index) =>
        new() { Type = LauncherElementType.Button, ButtonAction = "SelectServer", X = x, Y = y, ButtonServerIndex = index };

    [Fact]
    public void ServerButtons_SharingOneIndex_AreSpreadInReadingOrder_AValidSpreadStays()
    {
        var bottom = ServerButton(0, 200, 0);
        var topRight = ServerButton(300, 10, 0);
        var topLeft = ServerButton(10, 10, 0);
        var middle = ServerButton(0, 100, 0);
        var other = new LauncherElementData { Type = LauncherElementType.Button, ButtonAction = "StartGame", ButtonServerIndex = 7 };
        var elements = new List<LauncherElementData> { bottom, topRight, other, topLeft, middle };

        Assert.True(ServerButtonIndexNormalizer.NormalizeSelectServerButtons(elements, 3));
        Assert.Equal(new[] { 0, 1, 2, 2 }, new[] { topLeft, topRight, middle, bottom }.Select(e => e.ButtonServerIndex));
        Assert.Equal(7, other.ButtonServerIndex);

        Assert.False(ServerButtonIndexNormalizer.NormalizeSelectServerButtons(elements, 3));
        Assert.False(ServerButtonIndexNormalizer.NormalizeSelectServerButtons(elements, 1));

        topLeft.ButtonServerIndex = 5;
        Assert.True(ServerButtonIndexNormalizer.NormalizeSelectServerButtons(elements, 3));
        Assert.Equal(0, topLeft.ButtonServerIndex);
    }

    [Fact]
    public void Balancer_SpreadsTheServerRoleButtons_AndLeavesOthers()
    {
        // The server role's name is a string-table text; the rule is the same whatever it says.
        string role = Localization.StringTable.BT();
        var second = new LauncherElementData { ButtonRole = role, X = 50, Y = 10, ButtonServerIndex = 9 };
        var first = new LauncherElementData { ButtonRole = role, X = 5, Y = 10, ButtonServerIndex = 9 };
        var other = new LauncherElementData { ButtonAction = role + "-not", ButtonRole = role + "-not", ButtonServerIndex = 9 };
        var elements = new List<LauncherElementData> { second, other, first };

        Assert.True(ButtonServerBalancer.BalanceElements(elements, 2));
        Assert.Equal(new[] { 0, 1, 9 }, new[] { first, second, other }.Select(e => e.ButtonServerIndex));
        Assert.False(ButtonServerBalancer.BalanceElements(elements, 2));
    }

    [Fact]
    public void ResolutionSelects_GetTheSelectKindActionAndOptions_OthersStay()
    {
        var resolution = new LauncherElementData { Text = "Phân giải màn hình", ButtonKind = "Button", SelectOptions = "" };
        var other = new LauncherElementData { Text = "Âm thanh", ButtonKind = "Button" };
        var elements = new List<LauncherElementData> { resolution, other };

        Assert.True(SettingsControlNormalizer.NormalizeSettingsElements(elements));
        Assert.Equal("Select", resolution.ButtonKind);
        Assert.Equal("SettingsResolution", resolution.ButtonAction);
        Assert.StartsWith("800x600 4x3|1024x768 4x3", resolution.SelectOptions);
        Assert.Equal("Button", other.ButtonKind);
        Assert.False(SettingsControlNormalizer.NormalizeSettingsElements(elements));
    }

    [Fact]
    public void LaunchProfile_TrimsTheChannel_AndBlankDirectoryTakesTheTableDefault()
    {
        var profile = new LaunchProfile(EditorServer.China, EditorLanguage.Chinese, "P", "  beta  ", "   ");
        Assert.Equal("beta", profile.ChannelName());
        Assert.Equal(Localization.StringTable.B(), profile.DirectoryName());
        Assert.Equal("", new LaunchProfile(EditorServer.China, EditorLanguage.Chinese, "P", null!).ChannelName());
        Assert.Equal("Launcher", new LaunchProfile(EditorServer.Vietnam, EditorLanguage.English, "P", "", " Launcher ").DirectoryName());
    }
}
