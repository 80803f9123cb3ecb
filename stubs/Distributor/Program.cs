// Stands in for the salary-declaration distributor web service that ElmTransmitter calls (SOAP 1.1
// over HTTP): it checks and keeps each declaration it receives, gives a job key, answers the status
// and the results from the kept declaration, and serves the institutions' completion page.
// Start: mono Distributor.exe <port> [folder]   (listens on http://127.0.0.1:<port>/)
using ELMStart;
using ELMStart.ELM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Distributor
{
    internal static class Program
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string StatisticInstitution = "#BfS-Statistic";

        private static string folder;
        private static string baseUrl;

        private static void Main(string[] args)
        {
            baseUrl = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "distributor-" + args[0]);
            Directory.CreateDirectory(folder);
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("Distributor listening on " + baseUrl + ", declarations kept in " + folder);
            while (true)
            {
                Handle(listener.GetContext());
            }
        }

        /// <summary>
        /// GET is the completion page, POST a SOAP call; any failure becomes a SOAP fault.
        /// </summary>
        private static void Handle(HttpListenerContext context)
        {
            string reply;
            string contentType = "text/xml; charset=utf-8";
            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    reply = Complete(context.Request.QueryString["job"], context.Request.QueryString["domain"], context.Request.QueryString["AccessKey"], context.Request.QueryString["Password"]);
                    contentType = "text/html; charset=utf-8";
                }
                else
                {
                    var envelope = new XmlDocument { PreserveWhitespace = true };
                    envelope.Load(context.Request.InputStream);
                    reply = Envelope(Answer((XmlElement)envelope.GetElementsByTagName("Body", Soap)[0].SelectSingleNode("*")));
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                reply = Envelope("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>");
            }
            byte[] data = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static string Answer(XmlElement body)
        {
            switch (body.LocalName)
            {
                case "DeclareSalary":
                    return ToXml(Declare(body));
                case "GetStatusFromDeclareSalary":
                    return ToXml(Status(Read<GetStatusFromDeclareSalaryRequest>(body).JobKey));
                case "GetResultFromDeclareSalary":
                    var call = Read<GetResultFromDeclareSalaryRequest>(body);
                    return ToXml(new GetResultFromDeclareSalaryResponse { SalaryResult = Result(call.JobKey, call.InstitutionIDRef) });
                case "CheckInteroperability":
                    var check = Read<CheckInteroperabilityRequest>(body);
                    return ToXml(new CheckInteroperabilityResponse
                    {
                        TimeStamp = DateTime.Now,
                        ReceivedUmlautString = check.UmlautString,
                        UmlautString = CheckInteroperabilityRequest.Umlauts,
                        FirstOperand = check.FirstOperand,
                        Addition = check.FirstOperand + check.SecondOperand,
                        Subtraction = check.FirstOperand - check.SecondOperand
                    });
            }
            throw new NotSupportedException("Unknown operation " + body.LocalName);
        }

        /// <summary>
        /// Keeps the declaration when it reads as one, has a company and, if signed, its signature
        /// verifies.
        /// </summary>
        private static DeclareSalaryResponse Declare(XmlElement body)
        {
            var declaration = new XmlDocument { PreserveWhitespace = true };
            declaration.AppendChild(declaration.ImportNode(body, true));
            if (Read<DeclareSalaryRequest>(declaration.DocumentElement).SalaryDeclaration?.Company == null)
            {
                throw new InvalidDataException("The declaration names no company.");
            }
            var signature = declaration.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signature.Count > 0)
            {
                var signed = new SignedXml(declaration);
                signed.LoadXml((XmlElement)signature[0]);
                if (!signed.CheckSignature())
                {
                    throw new CryptographicException("The signature of the declaration does not verify.");
                }
            }
            string jobKey = Guid.NewGuid().ToString("N");
            declaration.Save(Path.Combine(folder, jobKey + ".xml"));
            return new DeclareSalaryResponse { JobKey = jobKey };
        }

        /// <summary>
        /// The job is checked at once: one job state per institution the declaration addresses. The
        /// insurances need a completion; tax, withholding tax and statistics give their login only.
        /// </summary>
        private static GetStatusFromDeclareSalaryResponse Status(string jobKey)
        {
            XmlDocument document = Load(jobKey);
            DeclareSalaryRequest request = Read<DeclareSalaryRequest>(document.DocumentElement);
            CompanyType company = request.SalaryDeclaration.Company;
            AddresseeType to = request.Job?.Addressees ?? new AddresseeType();
            var notifications = new PlausibleNotificationsType
            {
                JobState = new JobStateType
                {
                    AHVAVS = States(jobKey, "AHVAVS", to.AHVAVS, true, id => CheckAhv(company, id)),
                    FAKCAF = States(jobKey, "FAKCAF", to.FAKCAF, true, null),
                    UVGLAA = States(jobKey, "UVGLAA", to.UVGLAA, true, null),
                    UVGZLAAC = States(jobKey, "UVGZLAAC", to.UVGZLAAC, true, null),
                    KTGAMC = States(jobKey, "KTGAMC", to.KTGAMC, true, null),
                    TaxAtSource = States(jobKey, "TaxAtSource", to.TaxAtSource, false, null),
                    Statistic = to.Statistic?.ProcessByDistributor == true ? State(jobKey, "Statistic", false, null) : null,
                    Tax = to.Tax?.ProcessByDistributor == true ? TaxStates(company) : null
                }
            };
            if (document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Count == 0)
            {
                notifications.Info = new[] { Note("The declaration is not signed.") };
            }
            // This stub always reports the job as finished on the first status call. The real
            // distributor processes jobs asynchronously, so a client must ask again while
            // JobFinished is false.
            return new GetStatusFromDeclareSalaryResponse { JobFinished = true, PlausibilityState = new PlausibilityStateType { Item = notifications } };
        }

        private static WorkingStateType[] States(string jobKey, string domain, ControlsMultiType[] selections, bool completion, Func<string, string> check)
        {
            return selections?.Where(s => s.ProcessByDistributor).Select(s => State(jobKey, domain, completion, check?.Invoke(s.institutionIDRef), s.institutionIDRef)).ToArray();
        }

        /// <summary>
        /// The job state of one institution (of the domain for the statistics); the completion and
        /// its login are kept per domain of a job.
        /// </summary>
        private static WorkingStateType State(string jobKey, string domain, bool completion, string error, string institutionId = null)
        {
            if (error != null)
            {
                var fault = new FaultStateType { Code = FaultCodeType.ValidationIncomprehensiveData, Error = new[] { Note(error) } };
                return new WorkingStateType { ItemElementName = ItemChoiceType2.Error, Item = new ErrorResponseType { FaultInformation = new FaultInformationType { FaultState = fault }, EndUserInformation = error }, institutionIDRef = institutionId };
            }
            string[] login = Login(jobKey, domain, null);
            var credentials = new CredentialsType { Key = login[1], Password = login[2] };
            var success = new SuccessResponseType { ResponseState = new ResponseStateType { Code = ResponseCodeType.Accepted } };
            if (completion)
            {
                var page = new CompletionType
                {
                    Url = baseUrl + "completion?job=" + jobKey + "&domain=" + domain,
                    ExpiryDate = File.GetLastWriteTime(Path.Combine(folder, jobKey + ".xml")).AddDays(30)
                };
                success.CompletionAndResult = new CompletionAndResultType { Completion = page, Credentials = credentials };
            }
            else
            {
                success.Result = new ResultType { Credentials = credentials };
            }
            return new WorkingStateType { ItemElementName = ItemChoiceType2.Success, Item = success, institutionIDRef = institutionId };
        }

        /// <summary>
        /// The AHV totals must equal the sums of the persons' AHV salaries for the institution.
        /// </summary>
        private static string CheckAhv(CompanyType company, string institutionId)
        {
            var salaries = Salaries(company, p => p.AHVAVSSalaries, s => s.institutionIDRef, institutionId).Select(x => x.Salary).ToList();
            AHVAVSTotalsType totals = company.SalaryTotals?.AHVAVSTotals?.FirstOrDefault(t => t.institutionIDRef == institutionId);
            if (totals != null && (totals.TotalAHVAVSIncomes != salaries.Sum(s => s.AHVAVSIncome) || totals.TotalALVACIncomes != salaries.Sum(s => s.ALVACIncome)))
            {
                return "AHV totals of " + institutionId + " differ from the sum of the persons' AHV salaries.";
            }
            return null;
        }

        /// <summary>
        /// Tax quittance per canton of residence (the first workplace's canton for persons living
        /// abroad; without one they are not counted), counting the wage statements and annuities.
        /// </summary>
        private static TaxWorkingStateType[] TaxStates(CompanyType company)
        {
            AddressExtensionType address = company.CompanyDescription?.Workplace?.FirstOrDefault()?.AddressExtended;
            CantonAddressType? workplace = address?.CantonSpecified == true ? address.Canton : (CantonAddressType?)null;
            return (company.Staff ?? new PersonType[0])
                .Where(p => p.TaxSalaries != null)
                .GroupBy(p => p.Particulars.ResidenceCanton == CantonAndEXType.EX ? workplace : (CantonAddressType)Enum.Parse(typeof(CantonAddressType), p.Particulars.ResidenceCanton.ToString()))
                .Where(g => g.Key != null)
                .Select(g => new TaxWorkingStateType
                {
                    canton = g.Key.Value,
                    ItemElementName = ItemChoiceType3.Success,
                    Item = new TaxStateSuccessType
                    {
                        ResponseState = new ResponseStateType { Code = ResponseCodeType.Accepted },
                        ProcessFinished = new TaxQuittanceType
                        {
                            NumberOfTaxSalaryTags = (uint)g.Sum(p => p.TaxSalaries.TaxSalary?.Length ?? 0),
                            NumberOfTaxAnnuityTags = (uint)g.Sum(p => p.TaxSalaries.TaxAnnuity?.Length ?? 0)
                        }
                    }
                }).ToArray();
        }

        /// <summary>
        /// The result of one institution, computed from the kept declaration. An insurance whose
        /// completion is not yet released answers that it waits for it.
        /// </summary>
        private static SalaryResultType Result(string jobKey, string institutionId)
        {
            DeclareSalaryRequest request = Read<DeclareSalaryRequest>(Load(jobKey).DocumentElement);
            CompanyType company = request.SalaryDeclaration.Company;
            AddresseeType to = request.Job?.Addressees ?? new AddresseeType();
            bool Released(string domain) => Login(jobKey, domain, null)[3] == "released";
            var result = new SalaryResultType();
            if (Addressed(to.AHVAVS, institutionId))
            {
                result.Item = Released("AHVAVS") ? AhvResult(company, institutionId) : new AHVAVSSalaryResultType { ItemElementName = ItemChoiceType4.LookupResult, Item = new ResultStateBaseType() };
            }
            else if (Addressed(to.FAKCAF, institutionId))
            {
                var totals = Salaries(company, p => p.FAKCAFSalaries, s => s.institutionIDRef, institutionId).GroupBy(x => x.Salary.FAKCAFWorkplaceCanton).Select(g => new TotalFAKCAFPerCantonType
                {
                    Canton = g.Key,
                    TotalFAKCAFContributorySalary = g.Sum(x => x.Salary.FAKCAFContributorySalary),
                    TotalFAKCAFFamilyIncomeSupplement = g.Sum(x => x.Salary.FAKCAFFamilyIncomeSupplement?.Item ?? 0),
                    TotalFAKCAFFamilyIncomeSupplementSpecified = true
                }).ToArray();
                result.Item = Released("FAKCAF")
                    ? new FAKCAFSalaryResultType { ItemElementName = ItemChoiceType8.Success, Item = new FAKCAFSuccessType { FAKCAFQuittanceWithoutCompletion = totals } }
                    : new FAKCAFSalaryResultType { ItemElementName = ItemChoiceType8.PendingProcessingByThirdParty, Item = new ResultStateBaseType() };
            }
            else if (Addressed(to.UVGLAA, institutionId))
            {
                result.Item = Released("UVGLAA") ? UvgResult(company, institutionId) : new UVGLAASalaryResultType { ItemElementName = ItemChoiceType5.UVGLAAProcessing, Item = new ResultStateBaseType() };
            }
            else if (Addressed(to.UVGZLAAC, institutionId))
            {
                var salaries = Salaries(company, p => p.UVGZLAACSalaries, s => s.institutionIDRef, institutionId).ToList();
                var totals = new UVGZLAACTotalsConsumerType
                {
                    UVGZLAACCategoryTotals = CategoryTotals(salaries, s => s.UVGZLAACCode, s => s.UVGZLAACContributorySalary),
                    UVGZLAACMasterTotal = salaries.Sum(x => x.Salary.UVGZLAACContributorySalary)
                };
                result.Item = Released("UVGZLAAC")
                    ? new UVGZLAACSalaryResultType { ItemElementName = ItemChoiceType6.UVGZLAACSuccess, Item = new UVGZLAACSuccessType { UVGZLAACQuittanceWithoutCompletion = totals } }
                    : new UVGZLAACSalaryResultType { ItemElementName = ItemChoiceType6.UVGZLAACProcessing, Item = new ResultStateBaseType() };
            }
            else if (Addressed(to.KTGAMC, institutionId))
            {
                var salaries = Salaries(company, p => p.KTGAMCSalaries, s => s.institutionIDRef, institutionId).ToList();
                var totals = new KTGAMCTotalsConsumerType { KTGAMCCategoryTotals = CategoryTotals(salaries, s => s.KTGAMCCode, s => s.KTGAMCContributorySalary) };
                result.Item = Released("KTGAMC")
                    ? new KTGAMCSalaryResultType { ItemElementName = ItemChoiceType7.Success, Item = new KTGAMCSuccessType { KTGAMCQuittanceWithoutCompletion = totals } }
                    : new KTGAMCSalaryResultType { ItemElementName = ItemChoiceType7.PendingProcessingByThirdParty, Item = new ResultStateBaseType() };
            }
            else if (Addressed(to.TaxAtSource, institutionId))
            {
                result.Item = QstResult(company, institutionId);
            }
            else if (institutionId == StatisticInstitution && to.Statistic?.ProcessByDistributor == true)
            {
                int persons = company.Staff?.Count(p => p.StatisticSalaries != null) ?? 0;
                result.Item = new StatisticSalaryResultType { Info = new[] { Note("Statistic salaries received for " + persons + " persons.") }, Item = new StatisticSuccessType() };
            }
            else
            {
                throw new ArgumentException("The declaration does not address institution " + institutionId + ".");
            }
            return result;
        }

        private static AHVAVSSalaryResultType AhvResult(CompanyType company, string institutionId)
        {
            var salaries = Salaries(company, p => p.AHVAVSSalaries, s => s.institutionIDRef, institutionId).ToList();
            var persons = salaries.GroupBy(x => x.Person).Select(g => new AHVAVSPersonType
            {
                EmployeeNumber = g.Key.Particulars.EmployeeNumber,
                Lastname = g.Key.Particulars.Lastname,
                Firstname = g.Key.Particulars.Firstname,
                DeclarationCategory = new DeclarationCategoryGeneralType { Entry = g.First().Salary.DeclarationCategory?.Entry, Withdrawal = g.First().Salary.DeclarationCategory?.Withdrawal },
                Process = ProcessType.Done
            }).ToArray();
            string quittance = string.Format(CultureInfo.InvariantCulture, "AHV/AVS incomes {0:0.00}, ALV/AC incomes {1:0.00}.", salaries.Sum(x => x.Salary.AHVAVSIncome), salaries.Sum(x => x.Salary.ALVACIncome));
            return new AHVAVSSalaryResultType
            {
                Info = new[] { Note(quittance) },
                ItemElementName = ItemChoiceType4.AHVAVSSalary,
                Item = new AHVAVSSuccessType { Items = new object[] { DateTime.Today, new AHVAVSPersonsType { Person = persons }, new AHVAVSSummaryType { NumberOfPersonTags = (uint)persons.Length } } }
            };
        }

        /// <summary>
        /// BU covers every code, NBU every code but the BU-only ones (second character "3").
        /// </summary>
        private static UVGLAASalaryResultType UvgResult(CompanyType company, string institutionId)
        {
            var salaries = Salaries(company, p => p.UVGLAASalaries, s => s.institutionIDRef, institutionId).ToList();
            UVGLAABranchSexTotalsType SexTotals(IEnumerable<(PersonType Person, UVGLAASalaryType Salary)> part) => new UVGLAABranchSexTotalsType
            {
                BUAPTotal = part.Sum(x => x.Salary.UVGLAAContributorySalary),
                NBUBUANPAPTotal = part.Where(x => x.Salary.UVGLAACode.Substring(1, 1) != "3").Sum(x => x.Salary.UVGLAAContributorySalary)
            };
            var totals = new UVGLAATotalsConsumerType
            {
                NumberOfFemalePersons = salaries.Select(x => x.Person).Distinct().Count(IsFemale),
                NumberOfMalePersons = salaries.Select(x => x.Person).Distinct().Count(p => !IsFemale(p)),
                UVGLAABranchTotals = salaries.GroupBy(x => x.Salary.UVGLAACode.Substring(0, 1)).OrderBy(g => g.Key).Select(g => new UVGLAABranchTotalType
                {
                    BranchIdentifier = g.Key,
                    FemaleTotals = SexTotals(g.Where(x => IsFemale(x.Person))),
                    MaleTotals = SexTotals(g.Where(x => !IsFemale(x.Person)))
                }).ToArray(),
                UVGLAAMasterTotal = salaries.Sum(x => x.Salary.UVGLAAGrossSalary)
            };
            return new UVGLAASalaryResultType { ItemElementName = ItemChoiceType5.UVGLAASuccess, Item = new UVGLAASuccessType { UVGLAAQuittanceWithoutCompletion = totals } };
        }

        /// <summary>
        /// The month's totals are summed from the persons' current salaries; the commission, the
        /// corrections and the year come from the declared totals of the canton.
        /// </summary>
        private static TaxAtSourceSalaryResultType QstResult(CompanyType company, string institutionId)
        {
            var salaries = Salaries(company, p => p.TaxAtSourceSalaries, s => s.institutionIDRef, institutionId).Where(x => x.Salary.Current != null).ToList();
            TaxAtSourceTotalsType declared = company.SalaryTotals?.TaxAtSourceTotals?.FirstOrDefault(t => t.institutionIDRef == institutionId);
            var totals = new TaxAtSourceTotalsConsumerType
            {
                TotalMonth = new TaxAtSourceTotalsMonthType
                {
                    CurrentMonth = declared?.TotalMonth?.CurrentMonth ?? salaries.FirstOrDefault().Salary?.CurrentMonth,
                    TotalTaxableEarning = salaries.Sum(x => x.Salary.Current.TaxableEarning),
                    TotalTaxAtSource = salaries.Sum(x => x.Salary.Current.TaxAtSource),
                    TotalCommission = declared?.TotalMonth?.TotalCommission ?? 0
                },
                CorrectionMonth = declared?.CorrectionMonth,
                TotalYear = declared?.TotalYear
            };
            var persons = new TaxAtSourcePersonsType
            {
                Person = salaries.Select(x => new TaxAtSourcePersonType
                {
                    EmployeeNumber = x.Person.Particulars.EmployeeNumber,
                    Lastname = x.Person.Particulars.Lastname,
                    Firstname = x.Person.Particulars.Firstname,
                    TaxAtSourceSalaries = new[] { new TaxAtSourceSalaryConsumerType { CurrentConfirmed = new EmptyType1() } }
                }).ToArray()
            };
            return new TaxAtSourceSalaryResultType { Item = new TaxAtSourceResultSuccessType { Items = new object[] { DateTime.Today, totals, persons } } };
        }

        private static GenericCategoryTotalType[] CategoryTotals<T>(List<(PersonType Person, T Salary)> salaries, Func<T, string> code, Func<T, decimal> amount)
        {
            return salaries.GroupBy(x => code(x.Salary)).OrderBy(g => g.Key).Select(g => new GenericCategoryTotalType
            {
                CategoryCode = g.Key,
                FemaleTotal = g.Where(x => IsFemale(x.Person)).Sum(x => amount(x.Salary)),
                MaleTotal = g.Where(x => !IsFemale(x.Person)).Sum(x => amount(x.Salary))
            }).ToArray();
        }

        private static IEnumerable<(PersonType Person, T Salary)> Salaries<T>(CompanyType company, Func<PersonType, T[]> list, Func<T, string> institution, string institutionId)
        {
            return (company.Staff ?? new PersonType[0]).SelectMany(p => (list(p) ?? new T[0]).Where(s => institution(s) == institutionId).Select(s => (p, s)));
        }

        private static bool IsFemale(PersonType person)
        {
            return person.Particulars?.Sex == "F";
        }

        private static bool Addressed(ControlsMultiType[] selections, string institutionId)
        {
            return selections?.Any(s => s.ProcessByDistributor && s.institutionIDRef == institutionId) == true;
        }

        /// <summary>
        /// The completion page: with the access key and password of the status reply it releases
        /// the domain's part of the job.
        /// </summary>
        private static string Complete(string jobKey, string domain, string accessKey, string password)
        {
            Load(jobKey);
            string[] login = Login(jobKey, domain, null);
            if (login[1] != accessKey || login[2] != password)
            {
                throw new UnauthorizedAccessException("Access key or password is wrong.");
            }
            Login(jobKey, domain, "released");
            return "<html><body><p>Completion of " + SecurityElement.Escape(domain) + " released.</p></body></html>";
        }

        /// <summary>
        /// Access key, password and state per domain of a job, kept beside the declaration as lines
        /// "domain, key, password, state"; made on first use, state set when given.
        /// </summary>
        private static string[] Login(string jobKey, string domain, string state)
        {
            string path = Path.Combine(folder, jobKey + ".logins");
            var logins = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToList() : new List<string[]>();
            string[] login = logins.FirstOrDefault(l => l[0] == domain);
            if (login == null)
            {
                login = new[] { domain, Guid.NewGuid().ToString("N").Substring(0, 12), Guid.NewGuid().ToString("N").Substring(0, 12), "open" };
                logins.Add(login);
            }
            login[3] = state ?? login[3];
            File.WriteAllLines(path, logins.Select(l => string.Join("\t", l)));
            return login;
        }

        private static XmlDocument Load(string jobKey)
        {
            string path = Path.Combine(folder, Path.GetFileName(jobKey ?? string.Empty) + ".xml");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Unknown job key " + jobKey + ".");
            }
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(path);
            return document;
        }

        private static NotificationType1 Note(string text)
        {
            return new NotificationType1 { QualityLevel = QualityLevelType.Undefined, Description = text };
        }

        private static T Read<T>(XmlElement element)
        {
            using (var reader = new XmlNodeReader(element))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private static string ToXml(object value)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }
            return text.ToString();
        }

        private static string Envelope(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }
    }
}
