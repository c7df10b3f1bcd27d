using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using STARTMU.Tests;
using Xunit;

namespace SOLRAVIK.Tests
{
    public class FileToolsTests : SolravikTestBase
    {
        private static object Invoke(object target, string name, params object[] args)
        {
            try
            {
                // Methods are matched by the exact runtime types of the arguments, so a null
                // argument cannot be passed; unwrapping TargetInvocationException lets
                // Assert.Throws see the real exception type.
                return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        [Fact]
        public void PluginEncryption_UsesTheSelectedKey_AndDecryptsBack()
        {
            // SecurityKeySv3 is selected, and its surrounding spaces are trimmed, as the decrypt
            // with "chosen-key" shows.
            WriteConfig("[Settings]\nSecurityKeySv1=first-key\nSecurityKeySv3= chosen-key \nSelectedSecurityKeyName=SecurityKeySv3\n");
            string xml = Path.Combine(Scratch, "BuffEffect.xml");
            byte[] original = Encoding.UTF8.GetBytes("<effects><buff id=\"1\"/></effects>");
            File.WriteAllBytes(xml, original);

            UiHarness.Run(async ui =>
            {
                var tool = new PluginEncryptionTool();
                tool.Show();
                Invoke(tool, "UpdateSelectedFile", xml);
                // An .xml input produces a .bmd with the same base name in the same folder.
                Invoke(tool, "ProcessSelectedFile");
                string bmd = Path.Combine(Scratch, "BuffEffect.bmd");
                byte[] encrypted = File.ReadAllBytes(bmd);
                Assert.NotEqual(original, encrypted);
                Assert.Equal(original, BmdFileCrypto.Decrypt(encrypted, "chosen-key"));
                // The other configured key must not recover the plaintext, which shows that the
                // selection is what decides the key.
                Assert.NotEqual(original, BmdFileCrypto.Decrypt(encrypted, "first-key"));

                File.Delete(xml);
                // A .bmd input runs the other way and recreates the .xml.
                Invoke(tool, "UpdateSelectedFile", bmd);
                Invoke(tool, "ProcessSelectedFile");
                Assert.Equal(original, File.ReadAllBytes(xml));

                // Any other name is refused before the crypto runs.
                string other = Path.Combine(Scratch, "Other.xml");
                File.WriteAllText(other, "x");
                Invoke(tool, "UpdateSelectedFile", other);
                Invoke(tool, "ProcessSelectedFile");
                // The refusal message lists the file names that are accepted.
                Assert.Contains("BuffEffect.xml, LoadEffect.txt", ui.DialogTexts.Last());
                Assert.False(File.Exists(Path.Combine(Scratch, "Other.bmd")));
                await UiHarness.Until(() => true);
            });
        }

        [Fact]
        public void PluginEncryption_WithoutAKey_SaysSo()
        {
            string xml = Path.Combine(Scratch, "thoitrang.xml");
            File.WriteAllText(xml, "<a/>");
            UiHarness.Run(async ui =>
            {
                var tool = new PluginEncryptionTool();
                tool.Show();
                Invoke(tool, "UpdateSelectedFile", xml);
                Invoke(tool, "ProcessSelectedFile");
                // With no SecurityKeySv entry configured, the message names the setting and no
                // .bmd is written.
                Assert.Contains("SecurityKeySv", ui.AllDialogText());
                Assert.False(File.Exists(Path.Combine(Scratch, "thoitrang.bmd")));
                await UiHarness.Until(() => true);
            });
        }

        [Fact]
        public void BmdText_TxtImport_SaveBmd_LoadBmd_TxtExport()
        {
            string txt = Path.Combine(Scratch, "in.txt");
            string bmd = Path.Combine(Scratch, "text.bmd");
            string back = Path.Combine(Scratch, "out.txt");
            // UTF-8 without a BOM, so the first line does not start with a BOM character.
            File.WriteAllLines(txt, new[] { "Xin chào", "Café crème", "", "last" }, new UTF8Encoding(false));

            UiHarness.Run(async ui =>
            {
                var tool = new ToolBMDText();
                tool.Show();
                var codePage = UiHarness.Field<ComboBox>(tool, "cbEncoding");
                // The code page must be chosen before loading or saving, because it decides how
                // text turns into bytes.
                codePage.SelectedIndex = codePage.Items.IndexOf("1252 Western European");
                Invoke(tool, "LoadTxt", txt);
                var grid = UiHarness.Field<DataGridView>(tool, "dgvData");
                // Row 3 is the fourth line, "last".
                grid.Rows[3].Cells[1].Value = "edited";
                Invoke(tool, "SaveBmd", bmd);

                using (var reader = new BinaryReader(File.OpenRead(bmd)))
                {
                    // Header: a fixed magic, the code page, then a row count of 300, although only
                    // four lines were imported.
                    Assert.Equal(0x4D554149u, reader.ReadUInt32());
                    Assert.Equal(1252, reader.ReadInt32());
                    Assert.Equal(300, reader.ReadInt32());
                }

                var reopened = new ToolBMDText();
                reopened.Show();
                var reopenedCodePage = UiHarness.Field<ComboBox>(reopened, "cbEncoding");
                reopenedCodePage.SelectedIndex = reopenedCodePage.Items.IndexOf("1252 Western European");
                Invoke(reopened, "LoadBmd", bmd);
                Invoke(reopened, "SaveTxt", back);
                string[] lines = File.ReadAllLines(back, Encoding.UTF8);
                Assert.Equal(300, lines.Length);
                Assert.Equal(new[] { "Xin chào", "Café crème", "", "edited" }, lines.Take(4));

                // Read under another code page, the same bytes give other text.
                reopenedCodePage.SelectedIndex = reopenedCodePage.Items.IndexOf("65001 UTF-8");
                Invoke(reopened, "LoadBmd", bmd);
                // The bytes written under 1252 for the accented letters do not form valid UTF-8
                // sequences.
                Assert.NotEqual("Café crème", UiHarness.Field<DataGridView>(reopened, "dgvData").Rows[1].Cells[1].Value);

                // UTF-16 text, whose bytes hold zeros inside each character, is read back whole.
                reopenedCodePage.SelectedIndex = reopenedCodePage.Items.IndexOf("1200 UTF-16 LE");
                Invoke(reopened, "LoadTxt", txt);
                Invoke(reopened, "SaveBmd", bmd);
                Invoke(reopened, "LoadBmd", bmd);
                Assert.Equal("Café crème", UiHarness.Field<DataGridView>(reopened, "dgvData").Rows[1].Cells[1].Value);
                await UiHarness.Until(() => true);
            });
        }

        [Fact]
        public void BmdBatch_EncryptsIntoOutput_WritesSignedList_AndDecryptsBack()
        {
            // The list key is the MD5 of the SecurityKeySv2 text taken as UTF-8, as rightKey
            // shows.
            WriteConfig("[Settings]\nSecurityKeySv2=10.0.0.5\n");
            string client = Path.Combine(Scratch, "client");
            Directory.CreateDirectory(Path.Combine(client, "Data"));
            byte[] item = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(client, "Data", "Item.bmd"), item);
            File.WriteAllText(Path.Combine(client, "Data", "readme.txt"), "not encrypted");
            string outDir = Path.Combine(Scratch, "out");
            string plainDir = Path.Combine(Scratch, "plain");

            UiHarness.Run(async ui =>
            {
                var tool = new tools_1("vi", false);
                tool.Show();
                Invoke(tool, "AddInputPaths", (object)new[] { client });
                UiHarness.Field<TextBox>(tool, "txtOutputDir").Text = outDir;
                Invoke(tool, "EncryptSelectedFiles");

                string encryptedPath = Path.Combine(outDir, "client", "Data", "Item.bmd");
                Assert.NotEqual(item, File.ReadAllBytes(encryptedPath));
                // Only .bmd files reach the output; readme.txt is not copied.
                Assert.False(File.Exists(Path.Combine(outDir, "client", "Data", "readme.txt")));

                // The list is written at the output root, not inside the client folder.
                string list = Path.Combine(outDir, "tswmu.dat");
                byte[] rightKey = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("10.0.0.5"));
                string plain = (string)Invoke(tool, "ReadSolravikMuDatPlainText", list, rightKey);
                // The list names the file in lower case, although the source is Item.bmd.
                Assert.EndsWith("item.bmd", plain.Trim());
                byte[] wrongKey = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("10.0.0.6"));
                // A wrong key raises InvalidDataException instead of returning garbled text.
                Assert.Throws<InvalidDataException>(() => Invoke(tool, "ReadSolravikMuDatPlainText", list, wrongKey));

                // The encrypted output folder is now the input, so decrypting has to restore the
                // original bytes under plainDir/client.
                Invoke(tool, "AddInputPaths", (object)new[] { Path.Combine(outDir, "client") });
                UiHarness.Field<TextBox>(tool, "txtOutputDir").Text = plainDir;
                Invoke(tool, "DecryptSelectedFiles");
                Assert.Equal(item, File.ReadAllBytes(Path.Combine(plainDir, "client", "Data", "Item.bmd")));

                // Language encryption stays shut to an account without the entitlement.
                Assert.False(UiHarness.Field<Button>(tool, "btnLanguageMode").Enabled);
                await UiHarness.Until(() => true);
            });
        }
    }
}
