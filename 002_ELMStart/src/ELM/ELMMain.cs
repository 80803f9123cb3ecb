/*
 * Acts as the central application object: it holds configuration, parameters, transmitter,
 * database and run settings, and starts a run either through the windowed UI or without it. The
 * constructor fixes the schema namespaces and picks the data root folder. It then creates Cfg, Prm
 * and Transm rooted there and initialises the database with the same path. RunElm first imports
 * hour and lesson salary-type ids into Prm, then branches on WithGui. The headless path builds a
 * FilterData from ReportType and ParamPersonList and produces the declaration request. It then
 * renders PDFs while the transmitter's request and response paths are temporarily redirected.
 */
using ELMStart.Database;
using Swissdec.Elm.Viewgen.Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ELMStart.DataProcessing;

namespace ELMStart.ELM
{
    public class ElmMain
    {
        public enum SageProdukt
        {
            Privolia = 0,
            PelbeNix = 1,
            Cyralia = 2
        }

        /// <summary>
        /// The parameterless form wires StartXmlDB in as data access.
        /// </summary>
        public ElmMain() : this(new StartXmlDB()) { }

        /// <summary>
        /// Passing null skips database initialisation and leaves DB null.
        /// </summary>
        public ElmMain(IDataAccess db)
        {

            // Schema definitions
            this.NamespaceURI_Declaration = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclaration";
            this.NamespaceURI_DeclarationServiceTypes = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationServiceTypes";
            this.NamespaceURI_DeclarationContainer = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationContainer";
            this.NamespaceURI_DeclarationService = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationService";
            this.NamespaceURI_DeclarationTxAB = "http://www.swissdec.ch/schema/sd/20130514/SalaryDeclarationTxAB";

            this.Produkt = (int)SageProdukt.PelbeNix;

            // The settings root is per user when the PelbeNix settings file selects the roaming
            // profile, otherwise machine-wide; Cfg, Prm, Transm and DB below are all rooted there.
            if (TerminalServerMode())
            {
                // Both roots end in a backslash, so file names such as FileNameHourLessons are
                // appended to them directly.
                this.ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Sage\Transmitter\";
            }
            else
            {
                this.ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Sage\Transmitter\";
            }

            // Run settings start in GUI mode with German, de-CH culture and Year 0; Year, Month,
            // YearStart and YearEnd must be assigned before any processing that reads them.
            this.WithGui = true;
            this.AppLanguage = Language.DE;
            this.AppCulture = new CultureInfo("de-CH");
            this.PrintAdressWageStatementRight = true;
            this.Year = 0;
            this.ReportType = 0;
            this.ParamPersonList = new List<string>();

            // Cfg
            this.Cfg = new ElmCfg(this.ApplicationDataPath);
            
            // Prm
            this.Prm = new ElmParameter(this.ApplicationDataPath);
            
            // Transm 
            this.Transm = new ElmTransmitter(this.ApplicationDataPath);
            
            // Admin
            this.Admin = new ElmAdministration();

            // Init Database connection
            if (db != null)
            {
                // The database is initialised with the same root folder as Cfg, Prm and Transm.
                this.DB = db;
                this.DB.Init(this.ApplicationDataPath);
            }
        }

        public ElmCfg Cfg { get; set; }

        public ElmParameter Prm { get; set; }

        public ElmTransmitter Transm { get; set; }

        public ElmAdministration Admin { get; set; }

        public ELMDir GUI { get; set; }

        public IDataAccess DB { get; set; }

        public int Produkt { get; set; }

        public string NamespaceURI_Declaration { get; set; }

        public string NamespaceURI_DeclarationServiceTypes { get; set; }

        public string NamespaceURI_DeclarationContainer { get; set; }

        public string NamespaceURI_DeclarationService { get; set; }

        public string NamespaceURI_DeclarationTxAB { get; set; }

        public string ApplicationDataPath { get; set; }

        public bool WithGui { get; set; }

        public Language AppLanguage { get; set; }

        public CultureInfo AppCulture { get; set; }

        public string AppVersion { get; set; }
        
        public string FileNameHourLessons { get; set; }

        public List<string> ParamPersonList { get; set; }

        public bool PrintAdressWageStatementRight { get; set; }

        public int Year { get; set; }

        public DateTime YearStart { get; set; }

        public DateTime YearEnd { get; set; }

        public ReportTypes ReportType { get; set; }

        /// <summary>
        /// Month and OutputFolder can be assigned only inside this assembly; Month is read only
        /// when building the QST filter month.
        /// </summary>
        public int Month { get; internal set; }

        public string OutputFolder { get; internal set; }

        public void RunElm()
        {
            // The import runs first so the hour and lesson salary-type ids are in Prm before
            // either run path reads parameters.
            this.ImportHourLessonSatIds();

            if (this.WithGui)
            {
                this.RunElmGui();
            }
            else
            {
                this.RunElmWithoutGui();
            }
        }

        public enum ReportTypes
        {
            WageStatement = 1,
            AHV = 2,
            FAK = 3,
            KTG = 4,
            UVG = 5,
            UVGZ = 6,
            LSE = 7,
            QST = 8
        }

        /// <summary>
        /// Returns true only when a specific settings file exists and one of its lines equals the
        /// expected text exactly, with case and whitespace counting; a missing file selects the
        /// machine-wide folder.
        /// </summary>
        private bool TerminalServerMode()
        {
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Sage\Statics\PelbeNix\Gex.bin";
            if (!File.Exists(fileName))
            {
                return false;
            }

            string[] lines = File.ReadAllLines(fileName);
            foreach (string line in lines)
            {
                if (line == "CamAppCielDir=%APPDATA%/Sage")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Consumes a one-shot hand-over file: its first line sets the hours salary-type parameter,
        /// its second line the lessons one, and further lines are ignored. The file is then deleted
        /// so it is applied once. With FileNameHourLessons null the path is the folder itself, for
        /// which File.Exists returns false.
        /// </summary>
        private void ImportHourLessonSatIds()
        {
            string fileName = this.ApplicationDataPath + this.FileNameHourLessons;
            if (File.Exists(fileName))
            {
                string[] lines = File.ReadAllLines(fileName);
                if (lines.GetLength(0) > 0)
                {
                    this.Prm.SetValue(ElmParameter.Sat_Statistics_AmountHours, lines[0]);
                }

                if (lines.GetLength(0) > 1)
                {
                    this.Prm.SetValue(ElmParameter.Sat_Statistics_AmountLessons, lines[1]);
                }

                File.Delete(fileName);
            }
        }

        private void RunElmGui()
        {
            // Both calls have to happen before any window is created; Application.Run then blocks
            // until the main form closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            this.GUI = new ELMDir();
            Application.Run(this.GUI);
        }

        /// <summary>
        /// In a headless run one report flag is set from ReportType, and a value not listed below
        /// leaves every flag false.
        /// </summary>
        private void RunElmWithoutGui()
        {
            FilterData filter = new FilterData();
            switch (Program.ELMMain.ReportType)
            {
                case ReportTypes.WageStatement:
                    filter.Do_WageStmt = true;
                    break;

                case ReportTypes.AHV:            
                    filter.Do_AHV = true;
                    break;

                case ReportTypes.FAK:     
                    filter.Do_FAK = true;
                    break;

                case ReportTypes.KTG:           
                    filter.Do_KTG = true;
                    break;

                case ReportTypes.UVG:              
                    filter.Do_UVG = true;
                    break;

                case ReportTypes.UVGZ:               
                    filter.Do_UVGZ = true;
                    break;

                case ReportTypes.LSE:                
                    filter.Do_LSE = true;
                    break;

                case ReportTypes.QST:
                    filter.Do_QST = true;
                    // QST enables every canton flag and reports the first day of Year and Month; a
                    // Year or Month of 0 makes the DateTime constructor throw.
                    filter.Qst_Kt_AG = true;
                    filter.Qst_Kt_AI = true;
                    filter.Qst_Kt_AR = true;
                    filter.Qst_Kt_BE = true;
                    filter.Qst_Kt_BL = true;
                    filter.Qst_Kt_BS = true;
                    filter.Qst_Kt_FR = true;
                    filter.Qst_Kt_GE = true;
                    filter.Qst_Kt_GL = true;
                    filter.Qst_Kt_GR = true;
                    filter.Qst_Kt_JU = true;
                    filter.Qst_Kt_LU = true;
                    filter.Qst_Kt_NE = true;
                    filter.Qst_Kt_NW = true;
                    filter.Qst_Kt_OW = true;
                    filter.Qst_Kt_SG = true;
                    filter.Qst_Kt_SH = true;
                    filter.Qst_Kt_SO = true;
                    filter.Qst_Kt_SZ = true;
                    filter.Qst_Kt_TG = true;
                    filter.Qst_Kt_TI = true;
                    filter.Qst_Kt_UR = true;
                    filter.Qst_Kt_VD = true;
                    filter.Qst_Kt_VS = true;
                    filter.Qst_Kt_ZG = true;
                    filter.Qst_Kt_ZH = true;
                    filter.Qst_Month = new DateTime(this.Year, this.Month, 1);
                    break;
            }

            filter.CommonNote = string.Empty;

            // Each pid becomes a Person with only Pid set, and an empty ParamPersonList adds
            // nobody.
            foreach (string pid in ParamPersonList)
            {
                Model.Person person = new Model.Person();
                person.Pid = pid;
                filter.PersList.AddPerson(person);
            }

            SalaryDeclaration sd = new SalaryDeclaration();
            // The request is built before the transmitter is initialised and redirected.
            DeclareSalaryRequest request = sd.DoSwissdec(filter);

            // The current paths are saved here so they can be put back after the PDFs are made.
            string requestPath = Program.ELMMain.Transm.RequestXmlPath;
            string responsePath = Program.ELMMain.Transm.ResponseXmlPath;

            this.Transm.Init();
            // During this run, request and response files both go to the listen path.
            this.Transm.ChangeRequestResponsePath(this.Transm.ListenXmlPath, this.Transm.ListenXmlPath);
            this.Transm.SetRequestResponseFileName(null);

            try
            {
                // A null OutputFolder means the configured report path is used, and only then is
                // the no-data message considered.
                bool useCfgPath = this.OutputFolder == null;
                bool noData = this.Transm.MakePdfNoGui(request, this.OutputFolder);

                // The message appears only when nothing was produced and the configured report
                // folder is missing or holds no PDF.
                if ((noData) && useCfgPath && (!Directory.Exists(Program.ELMMain.Cfg.GetValue(ElmCfg.ReportPath)) || Directory.GetFiles(Program.ELMMain.Cfg.GetValue(ElmCfg.ReportPath), "*.pdf").Length == 0))
                {
                    MessageBox.Show(Properties.Strings.txtNoData, Properties.Strings.txtInfo, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (System.Xml.Schema.XmlSchemaValidationException xmlEx)
            {
                // A schema validation failure is shown, and the run then continues to the path
                // restore; other exception types are not caught here.
                MessageBox.Show(xmlEx.Message, Properties.Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.Transm.ChangeRequestResponsePath(requestPath, responsePath);
        }
    }
}
