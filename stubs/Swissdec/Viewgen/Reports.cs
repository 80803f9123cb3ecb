// Stands in for the report plugins of the Swissdec Viewgen renderer: each prints its institution's part of the declaration.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Swissdec.Elm.Viewgen.Shared;

namespace Swissdec.Elm.Viewgen.Plugin.Report.Ahv.sd20130514
{
    public class AhvReport : AbstractReport
    {
        public AhvReport() : base("AHVAVSSalaries", "AHVAVSTotals", "AHV-Lohnbescheinigung", "Attestation de salaire AVS", "Attestazione di salario AVS") { }
    }

    /// <summary>
    /// The amounts free of AHV/ALV contributions (the "Open" amounts) per person and in total.
    /// </summary>
    public class AhvFreeReport : AbstractReport
    {
        public AhvFreeReport() : base(null, null, "AHV-freie Einkommen", "Revenus exemptés AVS", "Redditi esenti AVS") { }

        private protected override void Write(ViewgenDocument document, ReportInfo reportInfo, PdfReportWriter pdf)
        {
            foreach (XmlElement person in document.GetPersons())
            {
                List<XmlElement> amounts = document.Elements("AHVAVSSalaries", person).SelectMany(OpenAmounts).ToList();
                if (amounts.Count > 0)
                {
                    pdf.Line(PersonName(document, person));
                    amounts.ForEach(amount => pdf.Line(amount.LocalName + ": " + amount.InnerText, 1));
                }
            }
            foreach (XmlElement total in document.Elements("AHVAVSTotals"))
            {
                pdf.Space();
                pdf.Line(total.LocalName + " " + total.GetAttribute("institutionIDRef"));
                OpenAmounts(total).ToList().ForEach(amount => pdf.Line(amount.LocalName + ": " + amount.InnerText, 1));
            }
        }

        private static IEnumerable<XmlElement> OpenAmounts(XmlElement scope)
        {
            return scope.SelectNodes(".//*[contains(local-name(),'Open')]").Cast<XmlElement>();
        }
    }

    /// <summary>
    /// Printed from the AHV result file: the persons the institution confirmed.
    /// </summary>
    public class AhvProofOfInsuranceReport : AbstractReport
    {
        public AhvProofOfInsuranceReport() : base(null, null, "AHV-Versicherungsnachweis", "Attestation d'assurance AVS", "Attestato d'assicurazione AVS") { }

        private protected override void Write(ViewgenDocument document, ReportInfo reportInfo, PdfReportWriter pdf)
        {
            foreach (XmlElement person in document.Elements("Person"))
            {
                WriteTree(pdf, person, 0);
                pdf.Space();
            }
        }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Fak.sd20130514
{
    public class FakReport : AbstractReport
    {
        public FakReport() : base(null, "FAKCAFTotals", "FAK-Lohnbescheinigung", "Attestation de salaire CAF", "Attestazione di salario CAF") { }
    }

    public class FakDetailedReport : AbstractReport
    {
        public FakDetailedReport() : base("FAKCAFSalaries", "FAKCAFTotals", "FAK-Lohnbescheinigung (Detail)", "Attestation de salaire CAF (détail)", "Attestazione di salario CAF (dettaglio)") { }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Ktg.sd20130514
{
    public class KtgReport : AbstractReport
    {
        public KtgReport() : base("KTGAMCSalaries", "KTGAMCTotals", "KTG-Lohnbescheinigung", "Attestation de salaire AMC", "Attestazione di salario AMC") { }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Uvg.sd20130514
{
    public class UvgReport : AbstractReport
    {
        public UvgReport() : base("UVGLAASalaries", "UVGLAATotals", "UVG-Lohnbescheinigung", "Attestation de salaire LAA", "Attestazione di salario LAINF") { }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Uvgz.sd20130514
{
    public class UvgzReport : AbstractReport
    {
        public UvgzReport() : base("UVGZLAACSalaries", "UVGZLAACTotals", "UVGZ-Lohnbescheinigung", "Attestation de salaire LAAC", "Attestazione di salario LAINFC") { }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.StatisticReport.sd20130514
{
    public class StatisticReport : AbstractReport
    {
        public StatisticReport() : base("StatisticSalaries", null, "Lohnstrukturerhebung", "Enquête sur la structure des salaires", "Rilevazione della struttura dei salari") { }
    }
}

namespace Swissdec.Elm.Viewgen.Plugin.Report.Qst.sd20130514
{
    public class QstReport : AbstractReport
    {
        public QstReport() : base("TaxAtSourceSalaries", "TaxAtSourceTotals", "Quellensteuer-Abrechnung", "Décompte de l'impôt à la source", "Conteggio dell'imposta alla fonte") { }
    }
}
