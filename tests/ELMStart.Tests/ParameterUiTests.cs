/*
 * Opens ParameterUi against a fresh ElmParameter in its own temporary folder, edits one grid row
 * by key and presses OK or Cancel. It then checks that Cancel writes no swissdec.par. After OK, a
 * newly read parameter set holds the edited value alongside an untouched one.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ELMStart.ELM;
using ELMStart.View;
using Xunit;

namespace ELMStart.Tests
{
    public class ParameterUiTests
    {
        private static void EditAndPress(int key, string value, string button)
        {
            using (var ui = new ParameterUi())
            {
                ui.Show();
                var grid = (DataGridView)ui.Controls.Find("grid", true)[0];
                // Single throws unless exactly one row carries the key.
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (int)r.Cells["keyColumn"].Value == key);
                row.Cells["valueColumn"].Value = value;
                ((Button)ui.Controls.Find(button, true)[0]).PerformClick();
            }
        }

        [Fact]
        public void OkWritesTheChangedValueAndCancelWritesNothing()
        {
            // A fresh ElmMain is needed because the form reads its parameters from
            // Program.ELMMain.Prm.
            Program.ELMMain = new ElmMain(null);
            // The parameters are kept in a fresh folder, not the machine-wide settings folder.
            var dir = Path.Combine(Path.GetTempPath(), "elmtest-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            Program.ELMMain.Prm = new ElmParameter(dir);

            EditAndPress(ElmParameter.Sat_Fak_Base, "5000,5010", "btnCancel");
            Assert.False(File.Exists(dir + "swissdec.par"));

            EditAndPress(ElmParameter.Sat_Fak_Base, "5000,5010", "btnOk");
            var reread = new ElmParameter(dir);
            reread.ReloadSettingsFromFile();
            // The file is reread from disk rather than through the form's instance, so the saved
            // value itself is what gets checked.
            Assert.Equal("5000,5010", reread.GetValue(ElmParameter.Sat_Fak_Base));
            Assert.Equal("49200,49220", reread.GetValue(ElmParameter.Sat_AhvAlv_AhvAllowance));
        }
    }
}
