using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using ELMStart.Properties;
using Swissdec.Elm.Transmitter;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace ELMStart.ELM
{
    /// <summary>
    /// Keeps the request, response and listen folders under the settings folder and talks to the
    /// distributor: SOAP 1.1 over HTTP to the address ElmCfg gives. Every reply is stored in the
    /// response folder under the request's file name plus "_1" (job key), "_2" (status) or
    /// "_3&lt;institution&gt;" (result), which is how MessageDeserializer finds them.
    /// </summary>
    public class ElmTransmitter
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string FilePrefix = "SalaryDeclaration";
        private const string SentPrefix = "Sent_";

        private readonly string appDataPath;
        private string responseFileBase;

        public ElmTransmitter(string appDataPath)
        {
            this.appDataPath = appDataPath;
            this.Init();
        }

        public string RequestXmlPath { get; private set; }

        public string ResponseXmlPath { get; private set; }

        public string ListenXmlPath { get; private set; }

        public string RequestFilename { get; private set; }

        /// <summary>
        /// Puts the request and response folders back under the settings folder and creates the
        /// three folders when they are missing.
        /// </summary>
        public void Init()
        {
            this.ListenXmlPath = this.CreateFolder("Listen");
            this.ChangeRequestResponsePath(this.CreateFolder("Request"), this.CreateFolder("Response"));
        }

        public void ChangeRequestResponsePath(string requestPath, string responsePath)
        {
            this.RequestXmlPath = requestPath;
            this.ResponseXmlPath = responsePath;
        }

        /// <summary>
        /// Names the files of a new request; null gives the plain name used by the unattended run
        /// and the connection tests.
        /// </summary>
        public void SetRequestResponseFileName(string requestId)
        {
            this.SetUserInputReqResFileName(Path.Combine(this.RequestXmlPath, FilePrefix + (requestId == null ? string.Empty : "_" + requestId) + ".xml"));
        }

        /// <summary>
        /// Takes an existing request file; its replies carry the same name, so they keep the
        /// request ID at the end of the name.
        /// </summary>
        public void SetUserInputReqResFileName(string requestFilename)
        {
            this.RequestFilename = requestFilename;
            this.ChangeRequestResponseFileName(requestFilename, "1");
        }

        public void ChangeRequestResponseFileName(string requestFilename, string suffix)
        {
            this.responseFileBase = Path.Combine(this.ResponseXmlPath, Path.GetFileNameWithoutExtension(requestFilename) + "_" + suffix);
        }

        public bool GetAdressWageStatementRight()
        {
            return Program.ELMMain.Cfg.GetValue(ElmCfg.AdressWageStatementRight) == "1";
        }

        /// <summary>
        /// Writes the request to RequestFilename; any level but None signs it with the client
        /// certificate of the settings. Without that certificate the request is saved unsigned and
        /// the fact is logged, so the computed declaration is not lost.
        /// </summary>
        public void SaveRequest(ProtectionLevel level, DeclareSalaryRequest request)
        {
            XmlDocument document = ToDocument(request);
            if (level != ProtectionLevel.None)
            {
                X509Certificate2 certificate = GetClientCertificate();
                if (certificate != null && certificate.HasPrivateKey)
                {
                    Sign(document, certificate);
                }
                else
                {
                    Log("Request " + request.RequestContext.RequestID + " saved unsigned: no client certificate with private key (thumbprint '" + Program.ELMMain.Cfg.GetClientCertificateThumbprint() + "').");
                }
            }
            document.Save(this.RequestFilename);
        }

        /// <summary>
        /// "Save as": the request as it is, unsigned, at the path the user chose.
        /// </summary>
        public void SaveSalaryDeclaration(string path, DeclareSalaryRequest request)
        {
            ToDocument(request).Save(path);
        }

        /// <summary>
        /// Sends the saved request file unchanged (so its signature holds). The sent declaration is
        /// archived as "Sent_&lt;time&gt;_&lt;RequestID&gt;.xml", because the caller deletes the file it
        /// passed in once a reply came, and the reply is stored under that name plus "_1".
        /// Offline, nothing is sent.
        /// </summary>
        public DeclareSalaryResponse SendSalaryDeclaration(string requestFilename)
        {
            if (Program.ELMMain.Cfg.GetValue(ElmCfg.IsOnlineELM) != "1")
            {
                Report(MessageTexts.OfflineSaved, MessageBoxIcon.Information);
                return null;
            }

            XmlDocument declaration = new XmlDocument { PreserveWhitespace = true };
            declaration.Load(requestFilename);
            string requestId = declaration.GetElementsByTagName("RequestID", SchemaNamespaces.ServiceTypes)[0].InnerText;
            string sentFilename = Path.Combine(this.RequestXmlPath, SentPrefix + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + requestId + ".xml");
            this.ChangeRequestResponseFileName(sentFilename, "1");
            DeclareSalaryResponse response = this.Transmit<DeclareSalaryResponse>("DeclareSalary", declaration.DocumentElement.OuterXml, this.responseFileBase + ".xml");
            if (response != null)
            {
                declaration.Save(sentFilename);
                Report(MessageTexts.ElmSent, MessageBoxIcon.Information);
            }
            return response;
        }

        /// <summary>
        /// The call carries a request ID of its own; the caller puts the message's ID back.
        /// </summary>
        public GetStatusFromDeclareSalaryResponse ReceiveSalaryDeclarationState(DeclareSalaryRequest request, string jobKey)
        {
            request.RequestContext.RequestID = ElmUtils.GetRandomRequestID();
            var call = new GetStatusFromDeclareSalaryRequest { RequestContext = request.RequestContext, JobKey = jobKey };
            return this.Transmit<GetStatusFromDeclareSalaryResponse>("GetStatusFromDeclareSalary", ToXml(call), this.responseFileBase + ".xml");
        }

        /// <summary>
        /// The result file is keyed by the institution ID, for withholding tax by "#" plus the
        /// canton, as MessageDeserializer looks them up.
        /// </summary>
        public SalaryResultType ReceiveSalaryDeclarationResult(DeclareSalaryRequest request, dynamic institution)
        {
            IInstitution item = institution;
            string key = item is QstInstitution qst ? "#" + qst.Canton.ToString() : item.InstitutionID;
            string jobKey = MessageDeserializer.ReadJobKey(request.RequestContext.RequestID);

            request.RequestContext.RequestID = ElmUtils.GetRandomRequestID();
            var call = new GetResultFromDeclareSalaryRequest { RequestContext = request.RequestContext, JobKey = jobKey, InstitutionIDRef = item.InstitutionID };
            return this.Transmit<GetResultFromDeclareSalaryResponse>("GetResultFromDeclareSalary", ToXml(call), this.responseFileBase + key + ".xml")?.SalaryResult;
        }

        /// <summary>
        /// Opens the institution's completion page in the browser, logged in with the access key
        /// and password of the status reply.
        /// </summary>
        public void Login_WebCompletionAufrufen(Uri url, string accessKey, string password)
        {
            var builder = new UriBuilder(url);
            string login = "AccessKey=" + Uri.EscapeDataString(accessKey ?? string.Empty) + "&Password=" + Uri.EscapeDataString(password ?? string.Empty);
            builder.Query = builder.Query.Length > 1 ? builder.Query.Substring(1) + "&" + login : login;
            Process.Start(builder.Uri.AbsoluteUri);
        }

        /// <summary>
        /// Sends the umlaut string and the two operands of the settings with the monitoring ID;
        /// the distributor must echo the string, send its own, and add and subtract the operands.
        /// </summary>
        public void TestInteroperabilitaet(string monitoringId)
        {
            var call = NewCheck(monitoringId);
            var response = this.Transmit<CheckInteroperabilityResponse>("CheckInteroperability", ToXml(call), null);
            if (response == null)
            {
                return;
            }

            var result = new StringBuilder(MessageTexts.ResultCheckInterop + ":\n");
            bool ok = CheckTime(response, result);
            ok &= Check(response.ReceivedUmlautString == call.UmlautString, MessageTexts.ErrorSentUmlautStringInvalid, result);
            ok &= Check(response.UmlautString == CheckInteroperabilityRequest.Umlauts, MessageTexts.ErrorRecievedUmlautStringInvalid, result);
            ok &= Check(response.FirstOperand == call.FirstOperand, MessageTexts.ErrorFirstOperandInvalid, result);
            ok &= Check(response.Addition == call.FirstOperand + call.SecondOperand, MessageTexts.ErrorAdditionResultIncrrect, result);
            ok &= Check(response.Subtraction == call.FirstOperand - call.SecondOperand, MessageTexts.ErrorSubstractionResultIncorrect, result);
            Report(result.ToString(), ok ? MessageBoxIcon.Information : MessageBoxIcon.Error, Strings.txtCheckInterop);
        }

        /// <summary>
        /// Checks that the distributor answers and that the clocks agree; with showSuccess false
        /// only problems are shown.
        /// </summary>
        public void TestDatenübertragung(bool showSuccess)
        {
            var response = this.Transmit<CheckInteroperabilityResponse>("CheckInteroperability", ToXml(NewCheck(Program.ELMMain.Cfg.GetValue(ElmCfg.MonitoringId))), null);
            var result = new StringBuilder();
            if (response == null)
            {
                return;
            }
            bool ok = CheckTime(response, result);
            if (!ok || showSuccess)
            {
                Report(result.ToString(), ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The unattended run: saves the request in the folders the caller set, reads it back as
        /// the GUI would show it and prints it to outFolder (setting 21 when null). True when
        /// nothing was produced.
        /// </summary>
        public bool MakePdfNoGui(DeclareSalaryRequest request, string outFolder)
        {
            this.SaveRequest(ProtectionLevel.None, request);
            IMessageInfos message = new MessageDeserializer(this.RequestFilename).CreateFromFile();
            if (message == null)
            {
                return true;
            }
            return !new CreatePdfSalaries(outFolder ?? Program.ELMMain.Cfg.GetValue(ElmCfg.ReportPath)).MakeSalariesPdf(message, this.RequestFilename);
        }

        private string CreateFolder(string name)
        {
            string path = Path.Combine(this.appDataPath, name) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }

        private static CheckInteroperabilityRequest NewCheck(string monitoringId)
        {
            // The second operand is the one typed in the settings, else the stored one ("-9999,90").
            string second = Program.ELMMain.Cfg.UserInputSecondOperand;
            if (string.IsNullOrEmpty(second))
            {
                second = Program.ELMMain.Cfg.GetValue(ElmCfg.SecondOperator) ?? string.Empty;
            }
            decimal.TryParse(second.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal secondOperand);
            return new CheckInteroperabilityRequest
            {
                MonitoringID = monitoringId,
                TimeStamp = DateTime.Now,
                UmlautString = CheckInteroperabilityRequest.Umlauts,
                FirstOperand = new Random().Next(1, 100000) / 100m,
                SecondOperand = secondOperand
            };
        }

        /// <summary>
        /// Compares the distributor's clock with this machine's; more than five minutes apart is an
        /// error, with the hint to check the system time.
        /// </summary>
        private static bool CheckTime(CheckInteroperabilityResponse response, StringBuilder result)
        {
            if (response.TimeStamp == DateTime.MinValue)
            {
                return Check(false, MessageTexts.ErrorTimestampInvalid, result);
            }
            if (Math.Abs((response.TimeStamp.ToUniversalTime() - DateTime.UtcNow).TotalMinutes) > 5)
            {
                return Check(false, MessageTexts.ErrorTimeDifferenceTooBig + "\n" + MessageTexts.InfoCheckSystemTime, result);
            }
            result.AppendLine(MessageTexts.TimeDifferenceOk);
            return true;
        }

        private static bool Check(bool ok, string error, StringBuilder result)
        {
            if (!ok)
            {
                result.AppendLine(error);
            }
            return ok;
        }

        /// <summary>
        /// One web call. The reply element is stored in replyFile (when given) as received, and
        /// read back as T; a fault or a failed connection is reported and gives null.
        /// </summary>
        private T Transmit<T>(string operation, string body, string replyFile) where T : class
        {
            try
            {
                XmlElement reply = Call(operation, body);
                if (reply == null || reply.LocalName == "Fault")
                {
                    Report(MessageTexts.ErrorTransmitting + "\n" + reply?["faultstring"]?.InnerText, MessageBoxIcon.Error);
                    return null;
                }
                if (replyFile != null)
                {
                    var document = new XmlDocument { PreserveWhitespace = true };
                    document.AppendChild(document.ImportNode(reply, true));
                    document.Save(replyFile);
                }
                using (var reader = new XmlNodeReader(reply))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (WebException ex)
            {
                bool proxy = Program.ELMMain.Cfg.GetValue(ElmCfg.ProxyServer) == "1"
                    && (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure || (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ProxyAuthenticationRequired);
                Report((proxy ? MessageTexts.ErrorProxySettings : MessageTexts.ErrorNoResponse) + "\n" + ex.Message, MessageBoxIcon.Error);
            }
            catch (Exception ex) when (ex is XmlException || ex is InvalidOperationException)
            {
                Report(MessageTexts.ErrorTransmitting + "\n" + ex.Message, MessageBoxIcon.Error);
            }
            return null;
        }

        /// <summary>
        /// Posts body inside a SOAP envelope, with the client certificate and the proxy of the
        /// settings; returns the first element of the reply's body (a fault comes with status 500).
        /// </summary>
        private XmlElement Call(string operation, string body)
        {
            ElmCfg cfg = Program.ELMMain.Cfg;
            var http = (HttpWebRequest)WebRequest.Create(cfg.GetEndpointAddress());
            http.Method = "POST";
            http.ContentType = "text/xml; charset=utf-8";
            http.Headers.Add("SOAPAction", "\"" + Program.ELMMain.NamespaceURI_DeclarationService + "/" + operation + "\"");
            if (cfg.GetValue(ElmCfg.ProxyServer) == "1")
            {
                http.Proxy = new WebProxy(cfg.GetValue(ElmCfg.ProxyHostPort));
                if (!string.IsNullOrEmpty(cfg.GetValue(ElmCfg.ProxyUser)))
                {
                    http.Proxy.Credentials = new NetworkCredential(cfg.GetValue(ElmCfg.ProxyUser), cfg.GetValue(ElmCfg.ProxyPass));
                }
            }
            X509Certificate2 certificate = GetClientCertificate();
            if (certificate != null)
            {
                http.ClientCertificates.Add(certificate);
            }

            byte[] data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            using (Stream stream = http.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            WebResponse response;
            try
            {
                response = http.GetResponse();
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.InternalServerError)
            {
                response = ex.Response;
            }

            var envelope = new XmlDocument { PreserveWhitespace = true };
            using (response)
            using (Stream stream = response.GetResponseStream())
            {
                envelope.Load(stream);
            }
            var ns = new XmlNamespaceManager(envelope.NameTable);
            ns.AddNamespace("soap", SoapNamespace);
            return envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", ns) as XmlElement;
        }

        /// <summary>
        /// The certificate the installation left, else the one the settings name by thumbprint.
        /// </summary>
        private static X509Certificate2 GetClientCertificate()
        {
            X509Certificate2 certificate = new CertificatesHandler().Get_ClientCert();
            string thumbprint = Program.ELMMain.Cfg.GetClientCertificateThumbprint();
            if (certificate != null || string.IsNullOrEmpty(thumbprint))
            {
                return certificate;
            }
            using (var store = new X509Store(StoreName.My, Program.ELMMain.Cfg.GetClientCertificateLocation()))
            {
                store.Open(OpenFlags.ReadOnly);
                var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                return found.Count > 0 ? found[0] : null;
            }
        }

        /// <summary>
        /// Enveloped XML signature over the whole document, with the certificate in the KeyInfo.
        /// </summary>
        private static void Sign(XmlDocument document, X509Certificate2 certificate)
        {
            var signed = new SignedXml(document) { SigningKey = certificate.PrivateKey };
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.KeyInfo = new KeyInfo();
            signed.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signed.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
        }

        private static XmlDocument ToDocument(object value)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(ToXml(value));
            return document;
        }

        private static string ToXml(object value)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }
            return text.ToString();
        }

        /// <summary>
        /// A message box with the program's window; without a window (unattended run, tests) the
        /// text goes to the transmitter log in the temp folder.
        /// </summary>
        private static void Report(string text, MessageBoxIcon icon, string caption = null)
        {
            if (Program.ELMMain.WithGui)
            {
                MessageBox.Show(Form.ActiveForm, text, caption ?? Strings.txtInfo, MessageBoxButtons.OK, icon);
            }
            else
            {
                Log(text);
            }
        }

        private static void Log(string text)
        {
            File.AppendAllText(Path.GetTempPath() + "Transmitter.log", DateTime.Now.ToString("s") + " " + text + Environment.NewLine);
        }
    }
}
