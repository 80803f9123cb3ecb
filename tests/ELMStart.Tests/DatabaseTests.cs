/*
 * TestPayroll builds a Payroll.xml around the given table elements and loads it through
 * StartXmlDB.Init from a new random temp folder. DatabaseTests checks two things: ElmMain reads
 * the payroll file of its own settings folder into typed columns, and Init raises
 * FileNotFoundException with the full path when the folder has no such file. The first test swaps
 * the real settings file for a small one, then restores or deletes it in finally.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ELMStart.Database;
using ELMStart.ELM;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// Payroll data files for the tests, read through StartXmlDB and the shipped Payroll.xsd.
    /// </summary>
    internal static class TestPayroll
    {
        /// <summary>
        /// The file name is appended by plain concatenation, so the folder must already end with a
        /// directory separator, as Load's path does.
        /// </summary>
        public static void Write(string folder, string tables)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "Payroll.xml", "<Payroll>" + tables + "</Payroll>");
        }

        public static IDataAccess Load(string tables)
        {
            var dir = Path.Combine(Path.GetTempPath(), "elmtest-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Write(dir, tables);
            var db = new StartXmlDB();
            db.Init(dir);
            return db;
        }
    }

    // Tests that write into the machine-wide settings folder share this collection, so they do
    // not run at the same time.
    [Collection("SettingsFolder")]
    public class DatabaseTests
    {
        [Fact]
        public void ElmMainReadsThePayrollFileOfItsSettingsFolderWithTypedColumns()
        {
            string folder = new ElmMain(null).ApplicationDataPath;
            string file = folder + "Payroll.xml";
            // A null here stands for no file before the test, which tells finally to delete rather
            // than restore.
            string saved = File.Exists(file) ? File.ReadAllText(file) : null;
            TestPayroll.Write(folder, "<Pex><Pid>7</Pid><Entry>2024-03-15</Entry></Pex>"
                + "<Res><Pid>7</Pid><SatId>49300</SatId><PrdId>3</PrdId><PeriodDate>2024-03-31</PeriodDate><Result>5000.50</Result><SatEffect>0</SatEffect></Res>");
            try
            {
                var main = new ElmMain(new StartXmlDB());

                DataRow entry = main.DB.Tbl("Pex").AsEnumerable().Single();
                // Entry must come back as DateTime, not text. Exit is not in the row, so
                // Field<DateTime?> reads it as null.
                Assert.IsType<DateTime>(entry["Entry"]);
                Assert.Equal(new DateTime(2024, 3, 15), entry["Entry"]);
                Assert.Null(entry.Field<DateTime?>("Exit"));
                Assert.Equal(5000.50m, main.DB.Tbl("Res").AsEnumerable().Single()["Result"]);
                // No Per elements were written, yet the table must exist with no rows.
                Assert.Empty(main.DB.Tbl("Per").Rows);
            }
            finally
            {
                if (saved == null)
                {
                    File.Delete(file);
                }
                else
                {
                    File.WriteAllText(file, saved);
                }
            }
        }

        [Fact]
        public void AMissingPayrollFileThrowsWithItsPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "elmtest-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);

            // The folder exists but holds no Payroll.xml.
            var ex = Assert.Throws<FileNotFoundException>(() => new StartXmlDB().Init(dir));
            Assert.Equal(dir + "Payroll.xml", ex.FileName);
        }
    }
}
