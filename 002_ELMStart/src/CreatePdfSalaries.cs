/*
 * Builds PDF reports from a salary-declaration XML request, with one report family for each kind
 * of institution, using the Viewgen report classes. Each public MakeSalariesPdf overload loads the
 * request and schema-validates it, and stops after showing a validation dialog if that fails. It
 * then sets the wait cursor and passes each domain or institution to a private CreatePdf overload,
 * chosen at runtime by dynamic dispatch on the object's concrete type. A plain Domain is reduced
 * to its first institution, and a TaxDomain becomes a new TaxInstitution. The institution
 * overloads build report settings that log beside the request, ask for a target path through a
 * save dialog, generate a report only when a path was chosen, and show exceptions in message boxes
 * instead of rethrowing them.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Swissdec.Elm.Viewgen.Shared;
using Swissdec.Elm.Viewgen.Plugin.Report.Ahv.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.Fak.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.Ktg.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.Uvg.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.Uvgz.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.StatisticReport.sd20130514;
using Swissdec.Elm.Viewgen.Plugin.Report.Qst.sd20130514;
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Plugin.Report.Qst;
using System.Linq;
using Swissdec.Elm.Viewgen.Plugin.Report.Ahv;
using Swissdec.Elm.Viewgen.Plugin.Report.Uvg;
using System.IO;

using Swissdec.Elm.Viewgen.Plugin.Report.Tax;
using Swissdec.Elm.Viewgen.Plugin.Report.Tax.sd20130514;

using Swissdec.Elm.Viewgen.Plugin.Barcode.basis;
using System.Data;


namespace ELMStart
{
	public class CreatePdfSalaries
	{
        
        public CreatePdfSalaries()
		{
			// A null folder sends the tax overload down its save-dialog branch, so wage statements
			// end up in one combined file chosen by the user.
			OutputFolder = null;
		}

		/// <summary>
		/// A non-empty folder is used only for wage statements, and only when there is no user
		/// interface.
		/// </summary>
		public CreatePdfSalaries(string outputFolder)
		{
			OutputFolder = outputFolder;
		}

		/// <summary>
		/// Only the TaxInstitution overload reads this, and it reads it when the report runs, so
		/// setting it after construction also takes effect.
		/// </summary>
		public string OutputFolder { get; set; }

		/// <summary>
		/// Returns true when at least one domain saved a report. A message with no domains, or a
		/// request that fails validation, returns false.
		/// </summary>
		public bool MakeSalariesPdf(IMessageInfos message, string requestFilename)
		{
			ViewgenDocument document = new ViewgenDocument(requestFilename);
			try
			{
				// Only schema-validation exceptions are caught here, and validation happens before
				// the wait cursor is set, so a rejected file leaves the cursor unchanged.
				XmlValidator.ValidateDocument(document);
			}
			catch (System.Xml.Schema.XmlSchemaValidationException ex)
			{
				DisplayValidationError(ex, requestFilename);
				return false;
			}

			Cursor.Current = Cursors.WaitCursor;
			var result = false;
			foreach (Domain domain in message.Domains)
			{
				// The dynamic cast makes overload resolution use the runtime type, so a TaxDomain
				// reaches its own overload instead of the one bound at compile time. The |=
				// operator evaluates every call, so each domain is processed even after an earlier
				// one succeeded.
				result |= this.CreatePdf((dynamic)domain, document);
			}
			Cursor.Current = Cursors.Default;

			return result;
		}
        /// <summary>
        /// Same flow for a single domain, but whether a report was saved is not reported back to
        /// the caller.
        /// </summary>
        public void MakeSalariesPdf(Domain domain, string requestFilename)
        {
            ViewgenDocument document = new ViewgenDocument(requestFilename);
            try
            {
                XmlValidator.ValidateDocument(document);
            }
            catch (System.Xml.Schema.XmlSchemaValidationException ex)
            {
                DisplayValidationError(ex, requestFilename);
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            this.CreatePdf((dynamic)domain, document);
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Skips the Domain step and dispatches directly on the institution's runtime type,
        /// ignoring whether a report was saved.
        /// </summary>
        public void MakeSalariesPdf(IInstitution institution, string requestFilename)
        {
            ViewgenDocument document = new ViewgenDocument(requestFilename);
            try
            {
                XmlValidator.ValidateDocument(document);
            }
            catch (System.Xml.Schema.XmlSchemaValidationException ex)
            {
                DisplayValidationError(ex, requestFilename);
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            CreatePdf((dynamic)institution, document);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Writes the configuration only when the folder changed. For example, saving
        /// C:\Reports\x.pdf stores C:\Reports, and later dialogs open there.
        /// </summary>
        private void UpdateReportPath(FileInfo myFileInfo)
		{
			if (myFileInfo.Directory.FullName != Program.ELMMain.Cfg.GetValue((int)Core.EnumELMConfigValues.ReportPath))
				Program.ELMMain.Cfg.SetValue((int)Core.EnumELMConfigValues.ReportPath, myFileInfo.Directory.FullName);
		}

		/// <summary>
		/// Returns the full chosen path, or string.Empty when the dialog is not confirmed; every
		/// caller skips generation on the empty result. The hidden TopMost owner form keeps the
		/// dialog in front, and the using declarations dispose both objects when the method
		/// returns.
		/// </summary>
		private string GetOutputFilename(string suggestedFileName)
		{
			string result = string.Empty;

			using SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				InitialDirectory = Program.ELMMain.Cfg.GetValue((int)Core.EnumELMConfigValues.ReportPath),
				FileName = suggestedFileName,
				Filter = @"Pdf files|*.pdf"
			};

			using Form owner = new Form { TopMost = true, TopLevel = true };
			if (saveFileDialog.ShowDialog(owner) == DialogResult.OK)
			{
				FileInfo myFileInfo = new FileInfo(saveFileDialog.FileName);
				UpdateReportPath(myFileInfo);

				result = myFileInfo.FullName;
			}
			return result;
		}

		private bool CreatePdf(Domain domain,ViewgenDocument document)
		{
            // Only the first institution of the domain produces a report. First throws
            // InvalidOperationException on an empty collection, and nothing in this method catches
            // it.
            return CreatePdf((dynamic)domain.Institutions.First(), document);
		}

        private bool CreatePdf(TaxDomain domain,ViewgenDocument document)
        {
            // The tax overload never reads its institution argument and works only from the
            // document, so a fresh TaxInstitution is enough here.
            return this.CreatePdf(new TaxInstitution(), document);
        }

        private bool CreatePdf(AhvEaInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			// An unfinished AHV result stops the method before any dialog opens, with an error box
			// and a false result.
			if (!institution.ResultFinished)
			{
				MessageBox.Show(MessageTexts.ErrorNoAhvResults, Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			try
			{
				// The log file sits beside the request, named by replacing ".xml" with ".log"
				// (decl.xml gives decl.log).
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};

				// The proof-of-insurance report reads the institution's separate result file, not
				// the request. The request document is used here only to name the log file.
				ViewgenDocument ahvEAResultDoc = new ViewgenDocument(institution.ResultFilename);

				// A validation failure here is caught below and reported under the result file's
				// name, not the request's name.
				XmlValidator.ValidateDocument(ahvEAResultDoc);

				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtAhvProofOfInsurance, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new AhvProofOfInsuranceReport();
					abstractReport.GenerateAsFile(ahvEAResultDoc, myReportInfo);
					result = true;
				}
			}
			catch (System.Xml.Schema.XmlSchemaValidationException ex)
			{
				DisplayValidationError(ex, institution.ResultFilename);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "AHV - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return result;
		}

		/// <summary>
		/// Opens two independent save dialogs, first for the AHV report and then for the free
		/// report, reusing the same settings with only the file name changed. Cancelling one does
		/// not skip the other, and the result is true if either file was saved.
		/// </summary>
		private bool CreatePdf(AhvYearlyInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtAHV, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new AhvReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;

				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtAhvFree, Program.ELMMain.Year));

				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport report = new AhvFreeReport();
					report.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "AHV - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return result;
		}

		private bool CreatePdf(TaxInstitution institution, ViewgenDocument document)
		{
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				TaxReportInfo myReportInfo = new TaxReportInfo()
				{
					TempDirectory = System.IO.Path.GetTempPath().Replace("\\", "/"),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Logger = logger,
					Clm = CantonLanguageMapping.NotSet,
					Alignment = MapAlignment()
				};

				// Called from the initializer above, which C# allows for local functions declared
				// later. In GUI mode the address side comes from the transmission setting,
				// otherwise from the program flag; false gives Left in both cases.
				Swissdec.Elm.Viewgen.Shared.Alignment MapAlignment()
				{
					if (Program.ELMMain.WithGui)
					{
						if (!Program.ELMMain.Transm.GetAdressWageStatementRight())
							return Swissdec.Elm.Viewgen.Shared.Alignment.Left;
						return Swissdec.Elm.Viewgen.Shared.Alignment.Right;
					}
					else
					{
						if (!Program.ELMMain.PrintAdressWageStatementRight)
							return Swissdec.Elm.Viewgen.Shared.Alignment.Left;
						return Swissdec.Elm.Viewgen.Shared.Alignment.Right;
					}
				}
				// With a user interface, or without a folder, all persons go into one user-chosen
				// file, and cancelling the dialog returns false. Without a user interface and with
				// a folder set, the method writes one file per person with no dialog.
				if (Program.ELMMain.WithGui || string.IsNullOrEmpty(OutputFolder))
				{ 
					string outputFilename = this.GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtWageStatement, Program.ELMMain.Year));
					if (outputFilename == string.Empty)
                    {
						return false;
                    }
					myReportInfo.OutputFilename = outputFilename.Replace("\\", "/");
					myReportInfo.Viewer = true;
					// This combined file passes StartIndex 1 and EndIndex -1, unlike the
					// per-person branch, which sets both indexes to the same position.
					myReportInfo.StartIndex = 1;
					myReportInfo.EndIndex = -1;
					AbstractReport abstractReport = new TaxAccountingReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
				}
				else
				{
					// Each person is rendered on their own by setting both indexes to that
					// person's 1-based position. For example, the third person with employee
					// number 417 gets StartIndex = EndIndex = 3 and the file
					// <OutputFolder>/<year>-417.pdf. Persons sharing an employee number write to
					// the same file name.
					XmlNodeList list = document.GetPersons();
					int personCounter = 1;
					foreach (XmlNode person in list)
					{
						// If a person lacks Particulars or EmployeeNumber, the indexer yields null
						// and the resulting exception ends the loop through the catch below, which
						// returns false.
						string employeeNumber = person["Particulars"]["EmployeeNumber"].InnerText;
						string personOutputFilename = string.Format(@"{0}\{1}-{2}.pdf", OutputFolder,Program.ELMMain.Year, employeeNumber);
						myReportInfo.OutputFilename = personOutputFilename.Replace("\\", "/");

						myReportInfo.Viewer = false;
						myReportInfo.StartIndex = personCounter;
						myReportInfo.EndIndex = personCounter;
						personCounter++;
						AbstractReport abstractReport = new TaxAccountingReport();
						abstractReport.GenerateAsFile(document, myReportInfo);
					}
				}


				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "TAX - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// The result is true when the dialog was not cancelled and no exception was reported.
			return true;
		}
		

		/// <summary>
		/// Like the AHV yearly overload, this opens two dialogs, one for the summary report and one
		/// for the detailed report, each of which can be cancelled separately. The result is true
		/// if either was saved.
		/// </summary>
		private bool CreatePdf(FakInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtFAK, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
					{
						AbstractReport abstractReport = new FakReport();
						abstractReport.GenerateAsFile(document, myReportInfo);
						result = true;
					}
				Cursor.Current = Cursors.WaitCursor;
				// The detailed report object is created before the dialog, so it exists even when
				// the user cancels.
				FakDetailedReport reportDetail = new FakDetailedReport();
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtFakDetail, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
					{
						reportDetail.GenerateAsFile(document, myReportInfo);
						result = true;
					}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "FAK - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// A single report with one dialog; the result is true only when a file was chosen and
		/// generation did not throw.
		/// </summary>
		private bool CreatePdf(KtgInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtKTG, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new KtgReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "KTG - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// Same single-dialog flow as the KTG overload, producing the UVG report.
		/// </summary>
		private bool CreatePdf(UvgInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtUVG, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new UvgReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "UVG - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// Same single-dialog flow, producing the UVGZ report.
		/// </summary>
		private bool CreatePdf(UvgzInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtUVGZ, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new UvgzReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "UVGZ - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// Same single-dialog flow, producing the statistic report for the LSE institution.
		/// </summary>
		private bool CreatePdf(LseInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				myReportInfo.OutputFilename = GetOutputFilename(string.Format("{0}-{1}.pdf", Strings.txtStatistic, Program.ELMMain.Year));
				if (myReportInfo.OutputFilename != string.Empty)
				{
					AbstractReport abstractReport = new StatisticReport();
					abstractReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "LSE - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}


		private bool CreatePdf(QstInstitution institution, ViewgenDocument document)
		{
			bool result = false;
			try
			{
				Logger logger = new Logger(document.GetFilename().Replace(".xml", ".log"), LogLevel.Info);
				ReportInfo myReportInfo = new ReportInfo()
				{
					TempDirectory = Path.GetTempPath(),
					Language = Program.ELMMain.AppLanguage,
					HasSpecimen = false,
					Viewer = true,
					Logger = logger
				};
				// Unlike the other reports, the suggested name uses the institution's month
				// instead of the program year. A month value of 3 gives "-03-" followed by the
				// four-digit year.
				myReportInfo.OutputFilename = GetOutputFilename(Strings.txtTaxAtSource + "-" + institution.QstMonth.ToString("MM-yyyy") + ".pdf");
				if (myReportInfo.OutputFilename != string.Empty)
				{
                    AbstractReport qstReport = new QstReport();

					qstReport.GenerateAsFile(document, myReportInfo);
					result = true;
				}
				Cursor.Current = Cursors.WaitCursor;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "QST - GenerateAsPdf", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return result;
		}

		/// <summary>
		/// Shows the schema error text and the affected file in a modal dialog, which blocks the
		/// caller until it is closed.
		/// </summary>
		private void DisplayValidationError(System.Xml.Schema.XmlSchemaValidationException ex, string filename)
		{
			var formValidate = new ValidatePretty();
			formValidate.FillErrorText(ex.Message, filename);
			formValidate.ShowDialog();
		}
	}
}
