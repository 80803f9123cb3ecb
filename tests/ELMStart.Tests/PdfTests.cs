/*
 * Prints the sample payroll's wage statements as the unattended run does and reads their text back
 * with pdftotext. It also checks that a saved request with an invalid element is refused on load.
 * xUnit builds a new instance for each test, so every test gets its own ElmMain from
 * SampleProgram.Start and its own temporary folder, which Dispose deletes. Save builds the
 * request, saves it and deserializes it as the program does before printing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Xml;
using System.Xml.Schema;
using ELMStart.DataProcessing;
using ELMStart.ELM;
using ELMStart.Model.Messages;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// Wage statements of the sample payroll printed as the unattended run prints them, and a
    /// saved request that no longer matches the schema.
    /// </summary>
    public class PdfTests : IDisposable
    {
        private readonly ElmMain main = SampleProgram.Start();

        private readonly string folder = Path.Combine(Path.GetTempPath(), "elmpdf-" + Path.GetRandomFileName());

        public PdfTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EachPersonGetsAWageStatementWithNameAndSalary()
        {
            main.WithGui = false;
            // These four person numbers are the ones selected for printing.
            main.ParamPersonList.AddRange(new[] { "1001", "1002", "1003", "1004" });
            IMessageInfos message = Save();

            Assert.True(new CreatePdfSalaries(folder).MakeSalariesPdf(message, message.Filename));

            PersonType[] staff = message.Request.SalaryDeclaration.Company.Staff;
            // Files are named by year and employee number. Sorting the names assumes the staff
            // come back in ascending number order.
            Assert.Equal(staff.Select(p => "2024-" + p.Particulars.EmployeeNumber + ".pdf"), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
            foreach (PersonType person in staff)
            {
                string text = PdfText(Path.Combine(folder, "2024-" + person.Particulars.EmployeeNumber + ".pdf"));
                Assert.Contains(person.Particulars.Firstname + " " + person.Particulars.Lastname, text);
                Assert.Contains("GrossIncome: " + person.TaxSalaries.TaxSalary.Single().GrossIncome, text);
                // This checks that each file holds only its own person.
                Assert.DoesNotContain(staff.First(other => other != person).Particulars.Lastname, text);
            }
        }

        [Fact]
        public void ASavedRequestWithABrokenElementIsRefused()
        {
            string file = Save().Filename;
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(file);
            // Only the first DateOfBirth is broken, which belongs to person 1001 as the message
            // shows.
            document.GetElementsByTagName("DateOfBirth", SchemaNamespaces.Declaration)[0].InnerText = "abc";
            document.Save(file);

            var ex = Assert.Throws<XmlSchemaValidationException>(() => new MessageDeserializer(file).CreateFromFile());
            Assert.Contains("DateOfBirth : EmployeeNumber : 1001", ex.Message);
        }

        /// <summary>
        /// The wage statements of the sample, saved and read back as the program does before printing.
        /// </summary>
        private IMessageInfos Save()
        {
            DeclareSalaryRequest request = new SalaryDeclaration().DoSwissdec(new FilterData { Do_WageStmt = true, CommonNote = string.Empty });
            // The file name must be set from the request ID before SaveRequest, and
            // RequestFilename is read afterwards.
            main.Transm.SetRequestResponseFileName(request.RequestContext.RequestID);
            main.Transm.SaveRequest(ProtectionLevel.None, request);
            return new MessageDeserializer(main.Transm.RequestFilename).CreateFromFile();
        }

        /// <summary>
        /// PDFsharp writes the text as glyph indices of the embedded font, so it is read back
        /// through pdftotext (poppler-utils).
        /// </summary>
        private static string PdfText(string pdf)
        {
            // The -layout option keeps line layout and "-" sends the text to standard output; the
            // output is read fully before waiting for exit.
            using (Process process = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
