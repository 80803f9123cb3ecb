using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using ELMStart.Database;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// Send, status, completion and result of a saved yearly message against the distributor
    /// stand-in (stubs/Distributor), reached through ELM_DISTRIBUTOR_URL.
    /// </summary>
    public class TransmitterTests : IDisposable
    {
        private const string Company = "Muster AG";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "elmtransm-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;

        private Process distributor;

        public TransmitterTests()
        {
            Program.ELMMain = new ElmMain(new PrmOnly()) { WithGui = false, Year = 2024 };
            Program.ELMMain.Cfg = new ElmCfg(folder);
            Program.ELMMain.Transm = new ElmTransmitter(folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", null);
            if (distributor != null && !distributor.HasExited)
            {
                distributor.Kill();
                distributor.WaitForExit();
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AYearlyMessageGoesThroughSendStatusCompletionAndResult()
        {
            int port = FreePort();
            distributor = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Distributor.exe")}\" {port} \"{folder}distributor\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            distributor.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", $"http://127.0.0.1:{port}/");
            IMessageInfos message = SaveAndRead();
            Assert.Equal(Progress.Created, message.Progress);

            Assert.NotNull(Program.ELMMain.Admin.SendMessage(message));
            message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
            Assert.Equal(Progress.Sent, message.Progress);

            Assert.True(Program.ELMMain.Admin.RequestMessageStatus(message).JobFinished);
            message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
            Assert.Equal(Progress.Status, message.Progress);

            // What the browser does with the page that Login_WebCompletionAufrufen opens.
            var completion = message.Domains.Single().Institutions.Single().Completion;
            new WebClient().DownloadString($"{completion.URL}&AccessKey={completion.AccessKey}&Password={completion.Password}");
            Program.ELMMain.Admin.RequestMessageResult(message, message.Domains.Single().Institutions.Single());
            message = Program.ELMMain.Admin.ReadArchivedMessages().Single();
            Assert.Equal(Progress.Result, message.Progress);
            Assert.Contains(message.Domains.Single().Institutions.Single().ResultText(), line => line["message"].Contains("60000.00"));
        }

        [Fact]
        public void AnUnreachableDistributorLeavesTheMessageUnsent()
        {
            Environment.SetEnvironmentVariable("ELM_DISTRIBUTOR_URL", $"http://127.0.0.1:{FreePort()}/");
            IMessageInfos message = SaveAndRead();

            Assert.Null(Program.ELMMain.Admin.SendMessage(message));
            Assert.True(File.Exists(message.Filename));
            Assert.Equal(Progress.Created, Program.ELMMain.Admin.ReadArchivedMessages().Single().Progress);
        }

        private static IMessageInfos SaveAndRead()
        {
            DeclareSalaryRequest request = NewRequest();
            Program.ELMMain.Transm.SetRequestResponseFileName(request.RequestContext.RequestID);
            Program.ELMMain.Transm.SaveRequest(ProtectionLevel.Sign, request);
            return Program.ELMMain.Admin.ReadArchivedMessages().Single();
        }

        /// <summary>
        /// A yearly message with one person declared to one AHV institution.
        /// </summary>
        private static DeclareSalaryRequest NewRequest()
        {
            var year = new TimePeriodType { from = new DateTime(2024, 1, 1), until = new DateTime(2024, 12, 31) };
            var person = new PersonType
            {
                Particulars = new ParticularsType { EmployeeNumber = "7", Lastname = "Muster", Firstname = "Anna", Sex = "F", DateOfBirth = new DateTime(1980, 5, 1), ResidenceCanton = CantonAndEXType.ZH },
                AHVAVSSalaries = new[] { new AHVAVSSalaryType { institutionIDRef = "AHV1", AccountingTime = year, AHVAVSIncome = 60000m, ALVACIncome = 60000m } }
            };
            var company = new CompanyType
            {
                CompanyDescription = new CompanyDescriptionType { Name = new CompanyNameType { HRRCName = Company } },
                Staff = new[] { person },
                Institutions = new CustomerIdentificationType { AHVAVS = new[] { new AHVAVSCustomerIdentificationType { institutionID = "AHV1", AKCCBranchNumber = "1.1", AKCCCustomerNumber = "4711" } } },
                SalaryTotals = new SalaryTotalsType { AHVAVSTotals = new[] { new AHVAVSTotalsType { institutionIDRef = "AHV1", TotalAHVAVSIncomes = 60000m, TotalALVACIncomes = 60000m } } }
            };
            return new DeclareSalaryRequest(
                new RequestContextType { RequestID = Guid.NewGuid().ToString("N"), TransmissionDate = DateTime.Now, CompanyName = new CompanyNameType { HRRCName = Company } },
                new JobType { Addressees = new AddresseeType { AHVAVS = new[] { new ControlsMultiType { institutionIDRef = "AHV1", ProcessByDistributor = true } } } },
                null,
                new SalaryDeclarationType { schemaVersion = 0.0m, Company = company, GeneralSalaryDeclarationDescription = new GeneralSalaryDeclarationDescriptionType { CreationDate = DateTime.Now, AccountingPeriod = "2024" } });
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class PrmOnly : IDataAccess
        {
            public void Init(string appDataPath)
            {
            }

            public DataTable Tbl(string name)
            {
                var table = new DataTable(name);
                table.Columns.Add("Name");
                table.Rows.Add(Company);
                return table;
            }
        }
    }
}
