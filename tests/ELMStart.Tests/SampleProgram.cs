using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using ELMStart.DataProcessing;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using Xunit;

// The tests share one machine-wide settings folder and the static Program.ELMMain.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELMStart.Tests
{
    /// <summary>
    /// The program as its users start it: the settings folder that ElmMain uses, holding the
    /// sample payroll export of stubs/payroll and nothing else, and Program.Main with arguments.
    /// </summary>
    internal static class SampleProgram
    {
        public static string SettingsFolder => new ElmMain(null).ApplicationDataPath;

        /// <summary>
        /// Empties the settings folder (settings, archive, reply and listen folders) and puts the
        /// sample payroll file into it.
        /// </summary>
        public static void Reset()
        {
            string folder = SettingsFolder;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Payroll.xml"), folder + "Payroll.xml");
            File.WriteAllLines(folder + "hours.txt", new[] { "1100", "" });
        }

        /// <summary>
        /// Runs Program.Main as the payroll program starts ELMStart.exe and returns its exit code.
        /// </summary>
        public static int Main(params string[] args)
        {
            var main = typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Program.ELMMain for the GUI of the year 2024 with the hour and lesson wage types
        /// imported, as after `-AppLang=D -AppVersion=1 -Year=2024 -WithGui=1
        /// -FileNameHourLessons=hours.txt`, without starting the message loop.
        /// </summary>
        public static ElmMain Start()
        {
            Reset();
            Program.ELMMain = new ElmMain
            {
                AppVersion = "1",
                Year = 2024,
                YearStart = new DateTime(2024, 1, 1),
                YearEnd = new DateTime(2024, 12, 31),
            };
            Program.ELMMain.Prm.SetValue(ElmParameter.Sat_Statistics_AmountHours, "1100");
            return Program.ELMMain;
        }
    
        /// <summary>
        /// Computes a yearly message of every person for the given domains as CreateYearlyMsg
        /// does, saves it signed in the request folder and returns it as the archive shows it.
        /// </summary>
        public static IMessageInfos SaveYearlyMessage(Action<FilterData> domains)
        {
            var filter = new FilterData();
            domains(filter);
            DeclareSalaryRequest request = new SalaryDeclaration().DoSwissdec(filter);
            Program.ELMMain.Transm.SetRequestResponseFileName(request.RequestContext.RequestID);
            Program.ELMMain.Transm.SaveRequest(ProtectionLevel.Sign, request);
            return Program.ELMMain.Admin.ReadArchivedMessages().Single(m => m.RequestID == request.RequestContext.RequestID);
        }
    }
}
