/*
 * Checks the line-per-key settings files: defaults written in key order, a saved value read back
 * by a new instance, and an older, shorter file keeping its own lines while missing keys take
 * their defaults.
 */
using System.IO;
using ELMStart.ELM;
using Xunit;

namespace ELMStart.Tests
{
    public class SettingsFileTests
    {
        private static string NewFolder()
        {
            // The trailing separator is needed because the tests join the folder and file name by
            // plain concatenation.
            var dir = Path.Combine(Path.GetTempPath(), "elmtest-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void DefaultsAreWrittenInKeyOrderAndAValueReadsBack()
        {
            var dir = NewFolder();
            var cfg = new ElmCfg(dir);
            cfg.SetValue(ElmCfg.MonitoringId, "acme");

            var lines = File.ReadAllLines(dir + "elm.cfg");
            // Key k is stored on line k, so its index is k - 1.
            Assert.Equal(22, lines.Length);
            Assert.Equal("C31F8D27F1EC3B85B8B6C44270852A5DCB67E7EB", lines[0]);
            Assert.Equal("acme", lines[ElmCfg.MonitoringId - 1]);
            Assert.Equal("-9999,90", lines[ElmCfg.SecondOperator - 1]);

            var prm = new ElmParameter(dir);
            prm.SetValue(ElmParameter.Sat_Fak_Base, "5000,5010");
            var reread = new ElmParameter(dir);
            // A new instance only sees the saved value after reloading from the file.
            reread.ReloadSettingsFromFile();
            Assert.Equal("5000,5010", reread.GetValue(ElmParameter.Sat_Fak_Base));
            // A key that was never set reads back its default.
            Assert.Equal("500", reread.GetValue(ElmParameter.Sat_HasPostPayment));
        }

        [Fact]
        public void AShortFileOfAnOlderVersionKeepsTheDefaultsOfTheMissingKeys()
        {
            var dir = NewFolder();
            File.WriteAllLines(dir + "elm.cfg", new[] { "A", "B" });
            var cfg = new ElmCfg(dir);
            // The second line of the short file is kept for the second key.
            Assert.Equal("B", cfg.GetValue(ElmCfg.TEST_ServiceCertInfo));
            Assert.Equal("sage", cfg.GetValue(ElmCfg.MonitoringId));
            cfg.SetValue(ElmCfg.TEST_ServiceCert, "C");
            // Saving one key rewrites the whole file, filling the missing keys with their
            // defaults.
            Assert.Equal("0", File.ReadAllLines(dir + "elm.cfg")[ElmCfg.ClientCertLocation - 1]);
        }
    }
}
