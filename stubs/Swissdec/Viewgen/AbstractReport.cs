// Stands in for the report base class of the Swissdec Viewgen renderer: a PDF of the document's data.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Swissdec.Elm.Viewgen.Shared
{
    public abstract class AbstractReport
    {
        private readonly string salaries;
        private readonly string totals;
        private readonly string[] titles;

        /// <param name="salaries">Element of a person's salaries to print (null: none).</param>
        /// <param name="totals">Element of the institutions' totals to print (null: none).</param>
        /// <param name="titles">Title in German, French and Italian.</param>
        protected AbstractReport(string salaries, string totals, params string[] titles)
        {
            this.salaries = salaries;
            this.totals = totals;
            this.titles = titles;
        }

        /// <summary>
        /// Writes the report as PDF to reportInfo.OutputFilename.
        /// </summary>
        public void GenerateAsFile(ViewgenDocument document, ReportInfo reportInfo)
        {
            string title = titles[(int)reportInfo.Language];
            string period = document.Value("AccountingPeriod");
            PdfReportWriter pdf = new PdfReportWriter(title, document.Value("HRRCName"), period == null ? null : "AccountingPeriod: " + period);
            Write(document, reportInfo, pdf);
            pdf.Save(reportInfo.OutputFilename);
            reportInfo.Logger?.Info(string.Format("{0}: {1} written from {2}", title, reportInfo.OutputFilename, document.GetFilename()));
        }

        /// <summary>
        /// The salaries of each person who has some, then the totals.
        /// </summary>
        private protected virtual void Write(ViewgenDocument document, ReportInfo reportInfo, PdfReportWriter pdf)
        {
            if (salaries != null)
            {
                foreach (XmlElement person in document.GetPersons())
                {
                    List<XmlElement> items = document.Elements(salaries, person).ToList();
                    if (items.Count > 0)
                    {
                        pdf.Line(PersonName(document, person));
                        items.ForEach(item => WriteTree(pdf, item, 1));
                        pdf.Space();
                    }
                }
            }
            if (totals != null)
            {
                foreach (XmlElement total in document.Elements(totals))
                {
                    WriteTree(pdf, total, 0);
                    pdf.Space();
                }
            }
        }

        private protected static string PersonName(ViewgenDocument document, XmlElement person)
        {
            XmlElement particulars = document.Element("Particulars", person);
            return string.Format("{0} {1} ({2})", document.Value("Lastname", particulars), document.Value("Firstname", particulars), document.Value("EmployeeNumber", particulars));
        }

        /// <summary>
        /// "name: value" for an element with text, else its name; then its attributes and child elements indented.
        /// </summary>
        private protected static void WriteTree(PdfReportWriter pdf, XmlElement element, int indent)
        {
            List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().ToList();
            pdf.Line(children.Count == 0 && element.InnerText.Length > 0 ? element.LocalName + ": " + element.InnerText : element.LocalName, indent);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Prefix != "xmlns" && attribute.Name != "xmlns")
                {
                    pdf.Line(attribute.LocalName + ": " + attribute.Value, indent + 1);
                }
            }
            children.ForEach(child => WriteTree(pdf, child, indent + 1));
        }
    }
}
