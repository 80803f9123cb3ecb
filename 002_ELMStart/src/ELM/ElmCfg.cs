/*
 * Stores ELM settings in plain text files where a line's position, not its content, decides which
 * setting it holds. SettingFile fills a dictionary with defaults through the abstract
 * setDefaultValues, then overlays the lines it reads, walking the keys from the smallest to the
 * largest. Every SetValue rewrites the whole file. ElmCfg defines keys 1 to 22 and picks endpoint
 * URLs and certificate values by whether dev mode and the test-server flag are both on. It reads
 * dev mode from a separate devmode.cfg in the same folder as elm.cfg.
 */
using ELMStart.View;
using Swissdec.Elm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace ELMStart.ELM
{
    public abstract class SettingFile
    {
        private String filePath;
        protected Dictionary<int, string> settingDictionary;
        protected abstract void setDefaultValues();

        /// <summary>
        /// setDefaultValues runs inside the base constructor, before any derived constructor body,
        /// so ElmCfg.DevMode is still false while defaults are added.
        /// </summary>
        public SettingFile(String path)
        {
            this.settingDictionary = new Dictionary<int, string>();
            this.filePath = path;
            this.setDefaultValues();
            this.readFile();
        }

        public void ReloadSettingsFromFile()
        {
            this.readFile();
        }

        protected void readFile()
        {
            // A missing file keeps every default; reading never creates the file.
            if (!File.Exists(this.filePath)) return;
            using (StreamReader stream = new StreamReader(this.filePath))
            {
                // The file position decides the key, not the content. If the file has fewer lines,
                // the missing keys keep their values; if it has more, the extra lines are ignored.
                for (int key = this.GetMinKey(); key <= this.GetMaxKey(); key++)
                {
                    // ReadLine gives null at end of file, which keeps the default, while an empty
                    // line stores an empty string. Keys must be contiguous, because a gap hit at
                    // end of file throws KeyNotFoundException here and always throws in writeFile.
                    this.settingDictionary[key] = stream.ReadLine() ?? this.settingDictionary[key];
                }
            }
        }

        protected void writeFile()
        {
            if (!File.Exists(this.filePath))
            {
                File.OpenWrite(this.filePath).Close();
            }
            // StreamWriter truncates the file and writes one line per key in numeric order, so the
            // file always holds max minus min plus one lines; for ElmCfg that is 22.
            using (StreamWriter stream = new StreamWriter(this.filePath))
            {
                for (int key = this.GetMinKey(); key <= this.GetMaxKey(); key++)
                {
                    stream.WriteLine(this.settingDictionary[key]);
                }
                stream.Flush();
            }
        }

        public String GetValue(int Key)
        {
            // Throws KeyNotFoundException for a key that setDefaultValues did not add.
            return this.settingDictionary[Key];
        }

        public void SetValue(int Key, String Value)
        {
            // Each call rewrites the whole file at once, so setting several values means as many
            // rewrites.
            this.settingDictionary[Key] = Value;
            this.writeFile();
        }

        public int GetMinKey()
        {
            // Min and Max throw InvalidOperationException on an empty dictionary, so every
            // subclass must add at least one default.
            return this.settingDictionary.Keys.Min();
        }

        public int GetMaxKey()
        {
            return this.settingDictionary.Keys.Max();
        }
    }

    public class ElmCfg : SettingFile
    {

        #region Constants
        private const string configFileName = "elm.cfg";
        /// <summary>
        /// Each value is also the 1-based line position in elm.cfg, so the set must stay
        /// contiguous, and renumbering changes how existing files are read.
        /// </summary>
        public const int TEST_ServiceCert = 1;
        public const int TEST_ServiceCertInfo = 2;
        public const int TEST_ClientCert = 3;
        public const int TEST_ClientCertInfo = 4;
        public const int ServiceCert = 5;
        public const int ServiceCertInfo = 6;
        public const int ClientCert = 7;
        public const int ClientCertInfo = 8;
        public  const int MonitoringId = 9;
        public const int IsOnlineELM = 10;
        public const int IsAutomatedPIV = 11;
        public const int ELMFilter_WinPos = 12;
        public const int AdressWageStatementRight = 13;
        public const int ProxyServer = 14;
        public const int ProxyHostPort = 15;
        public const int ProxyUser = 16;
        public const int ProxyPass = 17;
        public const int AhvLastMessageDate = 18;
        public const int TestServer = 19; // Set if the test server shall be used for ELM
        public const int SecondOperator = 20;
        public const int ReportPath = 21;
        public const int ClientCertLocation = 22;
        #endregion


        #region Members

        /// <summary>
        /// GetEndpointAddress chooses between DistributorURL and TestDistributorURL, and
        /// GetRefAppUrl between UploadEivURL and RefAppURL.
        /// </summary>
        private String DistributorURL { get; } = @"https://distributor.swissdec.ch/services/elm/SalaryDeclaration/20130514";
        private String TestDistributorURL { get; } = @"https://tst.itserve.ch/itserve/lohnstandard/stable/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService";
        private String UploadEivURL { get; } = @"https://distributor.swissdec.ch/webapps/elm/SalaryDeclaration/20130514/";
        private String RefAppURL { get; } = @"https://tst.itserve.ch/itserve/lohnstandard/stable/refapps2/receiver/20130514-0.0";


        /// <summary>
        /// Set once in the constructor from devmode.cfg; while it is false, the TestServer setting
        /// has no effect.
        /// </summary>
        public bool DevMode { get; private set; }

        public string UserInputSecondOperand { get; set; } = string.Empty;


        #endregion

        #region Functions
        /// <summary>
        /// configFilePath is joined by plain concatenation, so it must end with a separator;
        /// "cfg\\" gives "cfg\\elm.cfg" and "cfg\\devmode.cfg".
        /// </summary>
        public ElmCfg(String configFilePath) : base(configFilePath + ElmCfg.configFileName)
        {
            this.DevMode = this.ReadDevmodeSetting(configFilePath + "devmode.cfg");
        }

        public bool GetIsTestServer()
        {
            // With DevMode false, a stored TestServer of "1" is ignored and every getter returns
            // production values.
            return DevMode && GetValue(TestServer) == "1";
        }

        public string GetRefAppUrl()
        {
            // Reads the flag from the global Program.ELMMain.Cfg rather than this instance, so
            // that instance must already exist.
            if (Program.ELMMain.Cfg.GetIsTestServer()) {return RefAppURL;}
            else { return UploadEivURL; }
        }

        public string GetEndpointAddress()
        {
            // ELM_DISTRIBUTOR_URL points the transmitter at a distributor on this machine (the
            // stand-in under stubs/Distributor) instead of both addresses below.
            string localDistributor = Environment.GetEnvironmentVariable("ELM_DISTRIBUTOR_URL");
            // An empty variable counts as unset.
            if (!string.IsNullOrEmpty(localDistributor)) { return localDistributor; }

            if (Program.ELMMain.Cfg.GetIsTestServer()) { return TestDistributorURL; }

            return DistributorURL;
        }

        public string GetServiceCertificateThumbprint()
        {
            // Settings come in test and production pairs; the test values have defaults, while the
            // production ones default to empty strings.
            if (GetIsTestServer()) { return GetValue(ElmCfg.TEST_ServiceCert);}
            return GetValue(ElmCfg.ServiceCert);
        }

        public string GetClientCertificateThumbprint()
        {
            if (GetIsTestServer()) { return GetValue(ElmCfg.TEST_ClientCert); }
            return GetValue(ElmCfg.ClientCert);
        }

        public string GetServiceCertificate()
        {
            if (GetIsTestServer()) {return GetValue(ElmCfg.TEST_ServiceCertInfo);}
            return GetValue(ElmCfg.ServiceCertInfo);
        }

        public string GetClientCertificate()
        {
            if (GetIsTestServer()) { return GetValue(ElmCfg.TEST_ClientCertInfo); }
            return GetValue(ElmCfg.ClientCertInfo);
        }

        public StoreLocation GetClientCertificateLocation()
        {
            // Only exactly "1" means CurrentUser; the default "0", an empty line or any other text
            // gives LocalMachine.
            if (GetValue(ClientCertLocation) == "1") return StoreLocation.CurrentUser;
            return StoreLocation.LocalMachine;
        }

        #endregion

        protected override void setDefaultValues()
        {
            // Keys must form one run from 1 to 22, and each may be added once, since
            // Dictionary.Add throws on a duplicate.
            this.settingDictionary.Add(ElmCfg.TEST_ServiceCert, "C31F8D27F1EC3B85B8B6C44270852A5DCB67E7EB"); 
            this.settingDictionary.Add(ElmCfg.TEST_ServiceCertInfo,"SERIALNUMBER=4, CN=RefApp Receiver, O=Swissdec, C=CH");
            this.settingDictionary.Add(ElmCfg.TEST_ClientCert, "372D39CBB0B9D800630E2F796A06BA761B963DDC"); 
            this.settingDictionary.Add(ElmCfg.TEST_ClientCertInfo,"SERIALNUMBER=3, CN=Test, O=Swissdec, C=CH");
            this.settingDictionary.Add(ElmCfg.ServiceCert,"");
            this.settingDictionary.Add(ElmCfg.ServiceCertInfo,"");
            this.settingDictionary.Add(ElmCfg.ClientCert,"");
            this.settingDictionary.Add(ElmCfg.ClientCertInfo,"");
            this.settingDictionary.Add(ElmCfg.MonitoringId,"sage");
            this.settingDictionary.Add(ElmCfg.IsOnlineELM,"1");
            this.settingDictionary.Add(ElmCfg.IsAutomatedPIV,"0");
            this.settingDictionary.Add(ElmCfg.ELMFilter_WinPos, "");
            this.settingDictionary.Add(ElmCfg.AdressWageStatementRight, "1");
            this.settingDictionary.Add(ElmCfg.ProxyServer, "0");
            this.settingDictionary.Add(ElmCfg.ProxyHostPort, "");
            this.settingDictionary.Add(ElmCfg.ProxyUser, "");
            this.settingDictionary.Add(ElmCfg.ProxyPass, "");
            this.settingDictionary.Add(ElmCfg.AhvLastMessageDate, "");
            this.settingDictionary.Add(ElmCfg.TestServer, "0");
            this.settingDictionary.Add(ElmCfg.SecondOperator, "-9999,90");
            this.settingDictionary.Add(ElmCfg.ReportPath, "");
            this.settingDictionary.Add(ElmCfg.ClientCertLocation, "0");
        }

        /// <summary>
        /// Dev mode is on only when the whole file equals "Flexmode" exactly; a file holding
        /// "Flexmode" followed by a newline gives false. ReadToEnd consumes everything, so the loop
        /// body runs at most once.
        /// </summary>
        private bool ReadDevmodeSetting(string filename)
        {
            try
            {
                using (StreamReader stream = new StreamReader(filename))
                {
                    while (!stream.EndOfStream)
                    {
                        String devmodeContent = stream.ReadToEnd() ?? string.Empty;
                        if (devmodeContent == "Flexmode")
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ne)
            {
                // A missing file or folder just means dev mode is off; any other error is rethrown
                // and leaves the constructor.
                if (ne is FileNotFoundException || ne is DirectoryNotFoundException)
                {
                    return false;
                }
                else throw ne;
            }
            return false;
        }
    }
}
