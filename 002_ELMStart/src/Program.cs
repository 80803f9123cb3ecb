/*
 * Startup for a Windows Forms program that reads "-Name=value" command-line arguments into one
 * shared ElmMain instance and then runs it. An "-InstallCerts" argument short-circuits everything:
 * it only installs certificates and returns an exit code. Otherwise ParseCommandline fills year,
 * language, version and mode settings on ELMMain, each via ReadParameter. The files in the
 * transmitter's XML folder are cleared, and then RunElm starts. ELMMain must be created before
 * parsing, because the parser writes straight into it.
 */
using Swissdec.Elm.Viewgen.Shared;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ELMStart.Database;
using ELMStart.ELM;

namespace ELMStart
{
	public static class Program
	{
		/// <summary>
		/// Shared instance that the parser fills and the rest of the program reads.
		/// </summary>
		public static ElmMain ELMMain;

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		private static int Main(string[] args)
		{
			// check command-line args installs certificates only
			var certificatesHandler = new CertificatesHandler();
			if (ReadParameter(args, "-InstallCerts", out var installCerts))
			{
				// Built with a different constructor argument than in a normal run; only
				// certificate installation follows.
				ELMMain = new ElmMain(null);

				try
				{
					// Values other than "user" or "machine" install nothing and still return 0.
					if (installCerts == "user")
					{ certificatesHandler.InstallCertificatesUser(); }
					else if (installCerts == "machine")
					{ certificatesHandler.InstallCertificatesMachine(); }
				}
				catch (Exception e)
				{
					// The default StreamWriter constructor overwrites this log on each failure, so
					// only the latest error is kept.
					using (var sw = new StreamWriter(Path.GetTempPath() + "Transmitter.log"))
					{
						sw.WriteLine("Error installing certificates for " + installCerts);
						sw.WriteLine(e);
					}
					return -1;
				}

				return 0;
			}

			ELMMain = new ElmMain();

			if (!ParseCommandline(args))
			{ return -1; }


			//delete xml datas
			var di = new DirectoryInfo(ELMMain.Transm.ListenXmlPath);

			// Only top-level files are removed. A file that cannot be deleted is skipped so that
			// startup continues.
			foreach (var fileInfo in di.GetFiles())
			{
				try
				{
					fileInfo.Delete();
				}
				catch (Exception)
				{

				}

			}

			ELMMain.RunElm();

			return 0;
		}

		private static bool ParseCommandline(string[] arguments)
		{
			// With arguments present, -AppLang, -AppVersion, -Year and -WithGui are all required.
			// no command line arguments are fine for using GUI, which then works on the current year
			if (arguments.Length == 0)
			{
				// With no arguments, the period is the whole current calendar year.
				ELMMain.Year = DateTime.Today.Year;
				ELMMain.YearStart = new DateTime(ELMMain.Year, 1, 1);
				ELMMain.YearEnd = new DateTime(ELMMain.Year, 12, 31);
				return true;
			}

			if (ReadParameter(arguments, "-AppLang", out var appLang))
			{
				// An unrecognised letter leaves language and culture at their defaults, and
				// parsing continues.
				switch (appLang)
				{
					case "D":
						ELMMain.AppLanguage = Language.German;
						ELMMain.AppCulture = new CultureInfo("de-CH");
						Thread.CurrentThread.CurrentUICulture = ELMMain.AppCulture;
						break;
					case "F":
						ELMMain.AppLanguage = Language.French;
						ELMMain.AppCulture = new CultureInfo("fr-CH");
						Thread.CurrentThread.CurrentUICulture = ELMMain.AppCulture;
						break;
					case "I":
						ELMMain.AppLanguage = Language.Italian;
						ELMMain.AppCulture = new CultureInfo("it-CH");
						Thread.CurrentThread.CurrentUICulture = ELMMain.AppCulture;
						break;
				}
			}
			else
			{
				MessageBox.Show("Expected Parameter '-AppLang' is empty");
				return false;
			}

			if (ReadParameter(arguments, "-AppVersion", out var appVersion))
			{ ELMMain.AppVersion = appVersion; }
			else
			{
				MessageBox.Show("Expected Parameter '-AppVersion' is empty");
				return false;
			}

			if (ReadParameter(arguments, "-Year", out var year))
			{
				// Non-numeric input makes Convert.ToInt32 throw here, since nothing in this method
				// catches it.
				ELMMain.Year = Convert.ToInt32(year);
				ELMMain.YearStart = new DateTime(ELMMain.Year, 1, 1);
				ELMMain.YearEnd = new DateTime(ELMMain.Year, 12, 31);
			}
			else
			{
				MessageBox.Show("Expected Parameter '-Year' is empty");
				return false;
			}

			if (ReadParameter(arguments, "-WithGui", out var withGui))
			{
				// Values other than 0 or 1 leave WithGui unchanged and skip all headless
				// parameters.
				if (Convert.ToInt32(withGui) == 1)
				{ ELMMain.WithGui = true; }
				else if (Convert.ToInt32(withGui) == 0)
				{
					ELMMain.WithGui = false;

					if (ReadParameter(arguments, "-Persons", out var personIds))
					{
						// For example, "-Persons=3,7" adds "3" and "7". Empty or repeated entries
						// are added as they are.
						foreach (var personId in personIds.Split(','))
						{
							ELMMain.ParamPersonList.Add(personId);
						}
					}

					if (ReadParameter(arguments, "-ReportType", out var reportType))
					{
						var reportTypeNumber = Convert.ToInt32(reportType);
						// Numbers outside 1 to 8 leave ReportType unchanged but still count as
						// present.
						switch (reportTypeNumber)
						{
							case 1:
								ELMMain.ReportType = ElmMain.ReportTypes.WageStatement;
								break;
							case 2:
								ELMMain.ReportType = ElmMain.ReportTypes.AHV;
								break;
							case 3:
								ELMMain.ReportType = ElmMain.ReportTypes.FAK;
								break;
							case 4:
								ELMMain.ReportType = ElmMain.ReportTypes.KTG;
								break;
							case 5:
								ELMMain.ReportType = ElmMain.ReportTypes.UVG;
								break;
							case 6:
								ELMMain.ReportType = ElmMain.ReportTypes.UVGZ;
								break;
							case 7:
								ELMMain.ReportType = ElmMain.ReportTypes.LSE;
								break;
							case 8:
								ELMMain.ReportType = ElmMain.ReportTypes.QST;
								break;
						}

						if (ReadParameter(arguments, "-AdressPosRight", out var pos))
						{
							// '0' means 'left'. All other values mean 'right'
							if (Convert.ToInt32(pos) == 0)
							{ ELMMain.PrintAdressWageStatementRight = false; }
							else
							{ ELMMain.PrintAdressWageStatementRight = true; }
						}
						else
						{ ELMMain.PrintAdressWageStatementRight = true; }
					}
					else
					{
						MessageBox.Show("Expected Parameter '-ReportType' is empty");
						return false;
					}

					// Output folder and month are optional in headless mode.
					if (ReadParameter(arguments, "-OutFolder", out var outFolder))
					{ ELMMain.OutputFolder = outFolder; }

					if (ReadParameter(arguments, "-Month", out var month))
					{ ELMMain.Month = Convert.ToInt32(month); }
				}
			}
			else
			{
				MessageBox.Show("Expected Parameter '-WithGui' is empty");
				return false;
			}

			// Read in every mode, not only headless.
			if (ReadParameter(arguments, "-FileNameHourLessons", out var fileNameHourLessons))
			{ ELMMain.FileNameHourLessons = fileNameHourLessons; }

			return true;
		}

		/// <summary>
		/// Returns the first argument whose text contains paramName anywhere, so a name that is a
		/// substring of another can match the wrong argument.
		/// </summary>
		private static bool ReadParameter(string[] args, string paramName, out string value)
		{
			foreach (var arg in args)
				if (arg.Contains(paramName))
				{
					// The text after the last '=' has single quotes trimmed, so "-AppLang='F'"
					// gives "F". An argument without '=' returns itself whole.
					value = arg.Split('=').Last().Trim('\'');
					return true;
				}

			value = "";
			return false;
		}
	}
}
