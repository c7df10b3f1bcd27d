using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using STARTMU.Tests;
using Xunit;

namespace SOLRAVIK.Tests
{
    public class MainFormTests : SolravikTestBase
    {
        [Fact]
        public void OpensOnTheShop_ShowsTheAccountPage_AndSwitchesLanguage()
        {
            UiHarness.Run(async ui =>
            {
                // The form opens on the shop page, and until a language button is clicked its
                // button texts are the Vietnamese defaults.
                var main = new MainForm();
                main.Show();
                Func<string, Button> button = name => UiHarness.All(main).OfType<Button>().Single(b => b.Name == name);
                Assert.Single(UiHarness.All(main).OfType<ShopView>());
                Assert.Equal("Cửa hàng", button("btnShop").Text);

                button("btnAccount").PerformClick();
                Assert.Single(UiHarness.All(main).OfType<TaiKhoan>());
                Assert.Empty(UiHarness.All(main).OfType<ShopView>());

                // Switching language relabels the buttons in place, saves the choice to Config.ini
                // and keeps the current page, so the account page is checked again after the
                // switch.
                button("btnLangen").PerformClick();
                Assert.Equal("en", RuntimeState.CurrentLanguage);
                Assert.Equal("Shop", button("btnShop").Text);
                Assert.Equal("en", RuntimeState.ReadConfigValue(ConfigIni, "Settings", "Language"));
                Assert.Single(UiHarness.All(main).OfType<TaiKhoan>());

                button("btnLangcn").PerformClick();
                Assert.Equal("商店", button("btnShop").Text);
                await UiHarness.Until(() => true);
            });
        }
    }
}
