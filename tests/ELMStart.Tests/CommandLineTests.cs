/*
 * Covers the unattended command line runs of ELMStart. One test calls SampleProgram.Main
 * in-process with a report run and compares the PDF names in a fresh out folder. The other three
 * first run MakeCerts to fill the Cert folder. They then start ELMStart.exe under mono with
 * -InstallCerts through Run and check one of three results: the current user's certificate stores
 * and the thumbprints that ElmCfg reads from the settings folder, a machine-wide install found by
 * CertificatesHandler, or the text in the temp folder's log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using ELMStart.ELM;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// The unattended modes: PDFs for the persons named on the command line, and -InstallCerts
    /// with the test certificates of stubs/payroll in the Cert folder beside ELMStart.exe.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// The tests start this executable under mono through Run.
        /// </summary>
        internal static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ELMStart.exe");
        private static readonly string CertFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cert");

        public CommandLineTests()
        {
            // xUnit creates a new instance for each test, so this reset runs before every test in
            // the class.
            SampleProgram.Reset();
        }

        [Fact]
        public void TheWageStatementRunWritesOnePdfPerPersonIntoTheOutFolder()
        {
            string outFolder = Path.Combine(Path.GetTempPath(), "elm-wage-statements");
            // Deleting and recreating the folder leaves only this run's output, so the exact file
            // list compared below cannot pick up PDFs of an earlier run.
            if (Directory.Exists(outFolder))
            {
                Directory.Delete(outFolder, true);
            }
            Directory.CreateDirectory(outFolder);

            // -Persons names two person numbers, so two files are expected, each named from the
            // -Year value and one person number. Sorting by name keeps the check independent of
            // the order GetFiles returns.
            Assert.Equal(0, SampleProgram.Main("-AppLang=D", "-AppVersion=1", "-Year=2024", "-WithGui=0", "-ReportType=1",
                "-Persons=1001,1002", "-OutFolder=" + outFolder, "-FileNameHourLessons=hours.txt"));
            Assert.Equal(new[] { "2024-1001.pdf", "2024-1002.pdf" }, Directory.GetFiles(outFolder).Select(Path.GetFileName).OrderBy(n => n));
        }

        // CertificatesHandler reads the Cert folder beside Application.StartupPath, which is the
        // test host's folder in here: ELMStart.exe runs as its own process, as a user starts it.
        [Fact]
        public void InstallCertsUserPutsTheCertificatesIntoTheUserStoresAndElmCfg()
        {
            MakeCerts();

            Assert.Equal(0, Run("mono", $"\"{Exe}\" -InstallCerts=user"));
            var cfg = new ElmCfg(SampleProgram.SettingsFolder);
            // The distributor certificate's thumbprint is taken from the file itself, so the value
            // in ElmCfg must match the certificate that the script just wrote.
            Assert.Equal(new X509Certificate2(Path.Combine(CertFolder, "Distributor.crt")).Thumbprint, cfg.GetValue(ElmCfg.ServiceCert));
            Assert.NotEmpty(Find(StoreName.TrustedPeople, cfg.GetValue(ElmCfg.ServiceCert)));
            // Indexing [0] fails the test when no client certificate with that thumbprint is in
            // My, and HasPrivateKey then requires that its key was installed with it.
            Assert.True(Find(StoreName.My, cfg.GetValue(ElmCfg.ClientCert))[0].HasPrivateKey);
        }

        [Fact]
        public void CertificatesInstalledMachineWideAreFoundByTheInstallationCheck()
        {
            MakeCerts();

            Assert.Equal(0, Run("mono", $"\"{Exe}\" -InstallCerts=machine"));
            // No copy of the distributor certificate is left in the user's store.
            using (var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                // ToList takes all certificates first, and ForEach then removes them one by one
                // from the opened store.
                store.Certificates.Cast<X509Certificate2>().ToList().ForEach(store.Remove);
            }
            // A fresh ElmMain is put into Program.ELMMain before the in-process check, as
            // GuiDriver.Start does before its own check.
            Program.ELMMain = new ElmMain(null);
            Assert.True(new CertificatesHandler().CheckCertificateInstallation());
        }

        [Fact]
        public void AClientCertificateThatCannotBeReadFailsWithTheLogInTheTempFolder()
        {
            MakeCerts();
            // Single fails the test unless the script wrote exactly one .p12 file, and its text
            // content can no longer be read as a certificate.
            File.WriteAllText(Directory.GetFiles(CertFolder, "*.p12").Single(), "no certificate");
            // Removing the old log first means the Contains check below can only pass on text
            // written by this run.
            File.Delete(Path.GetTempPath() + "Transmitter.log");

            // Main returns -1, which the system reports as the exit code 255.
            Assert.Equal(255, Run("mono", $"\"{Exe}\" -InstallCerts=user"));
            Assert.Contains("Error installing certificates for user", File.ReadAllText(Path.GetTempPath() + "Transmitter.log"));
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the script is found
        /// relative to the test sources, not to the build output.
        /// </summary>
        internal static void MakeCerts([CallerFilePath] string source = "")
        {
            Assert.Equal(0, Run("bash", $"\"{Path.Combine(Path.GetDirectoryName(source), "../../stubs/payroll/make-certs.sh")}\" \"{CertFolder}\""));
        }

        /// <summary>
        /// UseShellExecute false starts the program directly. WaitForExit has no timeout, so a
        /// process that never ends blocks the test.
        /// </summary>
        internal static int Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Only the current user's store is searched. validOnly false returns matches whether or
        /// not they chain to a trusted root, and no match gives an empty collection.
        /// </summary>
        private static X509Certificate2Collection Find(StoreName name, string thumbprint)
        {
            using (var store = new X509Store(name, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            }
        }
    }
}
