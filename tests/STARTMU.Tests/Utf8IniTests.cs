using System;
using System.IO;
using START_MU;
using Xunit;

namespace STARTMU.Tests
{
    public class Utf8IniTests
    {
        [Fact]
        public void WriteThenRead_KeepsOtherSectionsAndReplacesFirstKeyOnly()
        {
            string path = Path.Combine(Path.GetTempPath(), "startmu-ini-" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                // Includes a key before any section, a duplicate key differing only in case, and a
                // value containing '='.
                File.WriteAllText(path, "top=1\n[Server]\nIP = 10.0.0.1\nip=dup\n\n[Other]\nA=b=c\n");

                // Section and key match ignoring case. Only the first matching key is replaced, so
                // "ip=dup" must survive.
                Utf8Ini.WriteValue(path, "server", "Ip", "127.0.0.1");
                // A missing section is added, and non-ASCII names and values must round-trip as
                // UTF-8.
                Utf8Ini.WriteValue(path, "New", "Tên", "Trận đấu");

                Assert.Equal("127.0.0.1", Utf8Ini.ReadValue(path, "SERVER", "ip"));
                // The value is split at the first '=' only.
                Assert.Equal("b=c", Utf8Ini.ReadValue(path, "Other", "A"));
                // Keys before any section are read under "Default", and after a write the file
                // begins with that header.
                Assert.Equal("1", Utf8Ini.ReadValue(path, "Default", "top"));
                Assert.Equal("Trận đấu", Utf8Ini.ReadValue(path, "New", "Tên"));
                Assert.Equal("dflt", Utf8Ini.ReadValue(path, "Other", "missing", "dflt"));
                string text = File.ReadAllText(path);
                Assert.Contains("ip=dup", text);
                Assert.StartsWith("[Default]", text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Read_MissingFileGivesDefault()
        {
            // A missing file gives the default instead of throwing.
            Assert.Equal("x", Utf8Ini.ReadValue(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "S", "K", "x"));
        }
    }
}
