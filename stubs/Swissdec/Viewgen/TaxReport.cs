// Stands in for the wage statement plugin of the Swissdec Viewgen renderer: one page per person.
using System;
using System.Xml;
using Swissdec.Elm.Viewgen.Shared;

namespace Swissdec.Elm.Viewgen.Plugin.Report.Tax
{
    public enum CantonLanguageMapping
    {
        NotSet
    }

    public class TaxReportInfo : ReportInfo
    {
        public CantonLanguageMapping Clm { get; set; }
        public Alignment Alignment { get; set; }
        /// <summary>First person (1-based, in document order).</summary>
        public int StartIndex { get; set; }
        /// <summary>Last person; -1 for the last of the document.</summary>
        public int EndIndex { get; set; }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Tax.sd20130514
{
    public class TaxAccountingReport : AbstractReport
    {
        // The address block on the right starts here (in indent steps).
        private const int RightAddressIndent = 19;

        public TaxAccountingReport() : base(null, null, "Lohnausweis", "Certificat de salaire", "Certificato di salario") { }

        private protected override void Write(ViewgenDocument document, ReportInfo reportInfo, PdfReportWriter pdf)
        {
            TaxReportInfo info = (TaxReportInfo)reportInfo;
            XmlNodeList persons = document.GetPersons();
            int end = info.EndIndex < 0 ? persons.Count : Math.Min(info.EndIndex, persons.Count);
            for (int index = Math.Max(info.StartIndex, 1); index <= end; index++)
            {
                XmlElement person = (XmlElement)persons[index - 1];
                XmlElement particulars = document.Element("Particulars", person);
                int addressIndent = info.Alignment == Alignment.Right ? RightAddressIndent : 0;

                pdf.NewPage();
                pdf.Line(document.Value("Firstname", particulars) + " " + document.Value("Lastname", particulars), addressIndent);
                XmlElement address = document.Element("Address", particulars);
                if (address != null)
                {
                    pdf.Line(document.Value("Street", address) ?? string.Empty, addressIndent);
                    pdf.Line(document.Value("ZIPCode", address) + " " + document.Value("City", address), addressIndent);
                }
                pdf.Space();
                foreach (string name in new[] { "EmployeeNumber", "DateOfBirth", "SocialInsuranceIdentification" })
                {
                    XmlElement element = document.Element(name, particulars);
                    if (element != null)
                    {
                        WriteTree(pdf, element, 0);
                    }
                }
                pdf.Space();
                foreach (XmlElement salaries in document.Elements("TaxSalaries", person))
                {
                    WriteTree(pdf, salaries, 0);
                }
            }
        }
    }
}
