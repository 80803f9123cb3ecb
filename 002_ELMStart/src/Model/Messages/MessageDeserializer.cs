/*
 * Turns one saved salary declaration XML file into a message model for display. It combines the
 * file with any status and result response files stored for the same request ID. CreateFromFile
 * loads and validates the document, deserializes its request context, job, substitution and salary
 * declaration parts, and rejects files with no DeclareSalary element or a different accounting
 * year. It then reads the status response and picks one of three builders: an AHV change message,
 * a withholding tax message or a yearly salary message. Each builder fills domains with
 * institution items, taking each item's job state from the status and its result from a
 * per-institution result file found in the transmitter's response folder by name patterns built
 * from the request ID. The shared helpers ReadJobStatus, ReadCompletion and ReadMessageStatus turn
 * the deserialized response types into the model's status objects.
 */
using ELMStart.Model.Messages.Institutions;
using ELMStart.Properties;
using Swissdec.Elm.Transmitter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ELMStart.Model.Messages
{
    /// <summary>
    /// Holds only the path of the declaration file, and each call to CreateFromFile reads that file
    /// and the response folder again, so the result reflects the files present at the time of the
    /// call.
    /// </summary>
    public class MessageDeserializer
    {
        /// <summary>
        /// Path of the declaration XML, also copied into the Filename of every message built from
        /// it.
        /// </summary>
        private readonly string filename;

        /// <summary>
        /// The path is stored without any check; a missing or unreadable file only shows up when
        /// CreateFromFile loads it, where the general catch turns it into a null result.
        /// </summary>
        public MessageDeserializer(string filename_)
        {
            filename = filename_;
        }

        /// <summary>
        /// Returns null in three cases: the file has no DeclareSalary element, its accounting
        /// period is not the program's current year, or an exception other than a schema validation
        /// exception occurs. Schema validation exceptions are passed on to the caller instead.
        /// </summary>
        public IMessageInfos CreateFromFile()
        {
            try
            {
                // Create and load the XmlDocument object

                XmlDocument document = new XmlDocument();
                // Load throws for a missing file or malformed XML; both cases end in the general
                // catch below, which logs the exception and returns null.
                document.Load(filename);

                // Only documents with a DeclareSalary element in the declaration service namespace
                // count as declarations; any other XML file is rejected here, before validation
                // runs.
                if (NodesByName(document, "DeclareSalary").Count() == 0)
                {
                    // The break only happens when a debugger is attached; in a normal run the file
                    // is simply skipped with a null result.
                    if (Debugger.IsAttached) Debugger.Break();
                    return null;
                }

                // Validation runs before any part is deserialized, so a schema problem surfacing
                // as XmlSchemaValidationException reaches the caller before any message has been
                // built.
                ElmValidator.Validate(document);

                // Each part is found through the XmlRoot element name and namespace of its type; a
                // part missing from the document comes back as null.
                RequestContextType requestContext = GetTag<RequestContextType>(document);
                JobType job = GetTag<JobType>(document);
                SubstitutionType substitution = GetTag<SubstitutionType>(document);
                SalaryDeclarationType salaryDeclaration = GetTag<SalaryDeclarationType>(document);
                // AccountingPeriod must parse as an integer. Example: a period of "2023" while the
                // program's Year is 2024 returns null, so declarations of other years are left
                // out. A non-numeric period throws FormatException and a missing salary
                // declaration throws NullReferenceException, and the general catch turns both into
                // null.
                if (int.Parse(salaryDeclaration.GeneralSalaryDeclarationDescription.AccountingPeriod) != Program.ELMMain.Year)
                {
                    return null;
                }
                // The request bundles the four deserialized parts; all builders below read the
                // declaration data only through it.
                var request = new DeclareSalaryRequest(requestContext, job, substitution, salaryDeclaration);
                // Load the status file if it exists:
                GetStatusFromDeclareSalaryResponse statusMessage = ReadStatusFile(requestContext.RequestID);

                // check first if this is an AHV change
                if (IsAhvChangeMessage(request))
                {
                    // The AHV change test runs first, so a request with a processed AHV selection
                    // and zero AHV income totals becomes an AHV change message even if it also has
                    // processed withholding tax selections.
                    return CreateAhvChangeMessage(request, statusMessage);
                }
                // A withholding tax message is built when any TaxAtSource selection is processed
                // by the distributor; every other declaration falls through to the yearly salary
                // message.
                if (IsQst(request))
                {
                    return CreateQstMessage(request, statusMessage);
                }
                else
                {
                    return CreateYearlySalaryMessage(request, statusMessage);
                }
            }
            catch (XmlSchemaValidationException ex)
            {
                // Schema validation exceptions are handed on to the caller here rather than
                // logged, unlike every other exception type.
                throw ex;
            }
            catch (Exception e)
            {
                // File.Create replaces any existing log file, so the log on the user's desktop
                // only holds the most recent failure: its message, stack trace and full text.
                using (FileStream filestream = File.Create(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/exceptopn.log"))
                using (StreamWriter writer = new StreamWriter(filestream))
                {
                    writer.WriteLine(e.Message);
                    writer.WriteLine(e.StackTrace);
                    writer.WriteLine(e.ToString());
                }
                // After logging, the caller sees the failure only as a null result, which looks
                // the same as a rejected file.
                return null;
            }
        }


        /// <summary>
        /// Deserializes the first element that matches the XmlRoot name and namespace of T. T must
        /// carry exactly one XmlRootAttribute or an ArgumentException is thrown; when no element
        /// matches, default(T) is returned, which is null for class types.
        /// </summary>
        private T GetTag<T>(XmlDocument document)
        {
            var attributes = typeof(T).GetCustomAttributes(typeof(XmlRootAttribute), true);

            if (attributes.Length == 1)
            {
                XmlRootAttribute attribute = (XmlRootAttribute)attributes[0];

                // The lookup matches both local name and namespace, so an element with the same
                // name in another namespace is not picked up.
                var nodes = document.GetElementsByTagName(attribute.ElementName, attribute.Namespace);
                if (nodes.Count == 0)
                {
                    return default(T);
                }

                // Only the first match is used; OuterXml gives that element on its own, so the
                // serializer reads it as the root of a small document.
                using (StringReader reader = new StringReader(nodes[0].OuterXml))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(reader);
                }
            }
            else
            {
                throw new ArgumentException("You need to specify the attribute System.Xml.Serialization.XmlRootAttribute on the type " + typeof(T).Name);
            }
        }

        /// <summary>
        /// Builds a message with one AHV domain holding a single item for a declaration whose AHV
        /// incomes total zero. Status and completion come from the first AHV job state once
        /// plausibility notifications exist; otherwise both stay null.
        /// </summary>
        private IMessageInfos CreateAhvChangeMessage(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            // The header is set the same way in all three message builders: JobFinished is false
            // when there is no status file, and TestCase is true whenever the request context
            // carries any TestCase value.
            var message = new AhvChangeMessage
            {
                RequestID = request.RequestContext.RequestID,
                TransmissionDate = request.RequestContext.TransmissionDate,
                JobFinished = status?.JobFinished == true,
                JobKey = ReadJobKey(request.RequestContext.RequestID),
                TestCase = request.RequestContext.TestCase != null,
                Filename = filename,
                Request = request,
                Status = ReadMessageStatus(status)
            };

            // The domain is added empty here and fetched again with First() after the loop to
            // receive the item.
            message.Domains.Add(new AhvEaDomain
            {
                Name = Strings.txtAHV
            });

            // One item is created for the whole loop. Each pass overwrites its identification,
            // status and result with the current AHV institution's values, and the item is added
            // to the domain only once, after the loop.
            var item = new AhvEaInstitution
            {
                Name = Strings.txtAhvMutation,
            };
            foreach (var institution in request.SalaryDeclaration.Company.Institutions.AHVAVS)
            {
                item.InstitutionID = institution.institutionID;
                item.CustomerIdentification = new AHVAVSCustomerIdentificationConsumerType
                {
                    AKCCBranchNumber = institution.AKCCBranchNumber,
                    AKCCCustomerNumber = institution.AKCCCustomerNumber,
                    AKCCSubNumber = institution.AKCCSubNumber,
                    Comment = institution.Comment,
                };

                // With no status file the null-conditional chain yields null, which never equals a
                // Type, so the else branch runs and clears status and completion.
                if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                {
                    // First throws InvalidOperationException when the status lists no AHV job
                    // state; CreateFromFile's general catch then returns null for the whole file.
                    var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.AHVAVS.First();
                    item.Status = ReadJobStatus(jobState);
                    item.Completion = ReadCompletion(jobState);
                }
                else
                {
                    item.Status = null;
                    item.Completion = null;
                }

                // The result file is looked up with the institution ID in the name.
                var result = ReadResultFile(request.RequestContext.RequestID, institution.institutionID);

                // A result of any other type is ignored, and the result file path is stored only
                // together with a matching AHV result.
                if (result?.SalaryResult.Item.GetType() == typeof(AHVAVSSalaryResultType))
                {
                    item.Result = result.SalaryResult.Item as AHVAVSSalaryResultType;
                    item.ResultFilename = GetResultFilename(request.RequestContext.RequestID, institution.institutionID);
                }
            }

            // The item is added even when the company lists no AHV institution, in which case it
            // only carries its name.
            message.Domains.First().Institutions.Add(item);

            return message;
        }

        /// <summary>
        /// Builds the yearly message by calling each domain builder in turn. A builder returns null
        /// when none of its selections is processed by the distributor, and such domains are left
        /// out. The call order AHV, FAK, UVG, UVGZ, KTG, statistic, tax fixes the order of the
        /// domains in the message.
        /// </summary>
        private IMessageInfos CreateYearlySalaryMessage(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            var message = new AnnualSalaryMessage
            {
                RequestID = request.RequestContext.RequestID,
                TransmissionDate = request.RequestContext.TransmissionDate,
                JobFinished = status?.JobFinished == true,
                JobKey = ReadJobKey(request.RequestContext.RequestID),
                TestCase = request.RequestContext.TestCase != null,
                Filename = filename,
                Request = request,
                Status = ReadMessageStatus(status)
            };

            var ahvDomain = CreateAhvDomain(request, status);
            if (ahvDomain != null)
            {
                message.Domains.Add(ahvDomain);
            }

            var fakDomain = CreateFakDomain(request, status);
            if (fakDomain != null)
            {
                message.Domains.Add(fakDomain);
            }

            var uvgDomain = CreateUvgDomain(request, status);
            if (uvgDomain != null)
            {
                message.Domains.Add(uvgDomain);
            }

            var uvgzDomain = CreateUvgzDomain(request, status);
            if (uvgzDomain != null)
            {
                message.Domains.Add(uvgzDomain);
            }

            var ktgDomain = CreateKtgDomain(request, status);
            if (ktgDomain != null)
            {
                message.Domains.Add(ktgDomain);
            }

            var lseDomain = CreateLseDomain(request, status);
            if (lseDomain != null)
            {
                message.Domains.Add(lseDomain);
            }

            var taxDomain = CreateTaxDomain(request, status);
            if (taxDomain != null)
            {
                message.Domains.Add(taxDomain);
            }

            return message;
        }

        /// <summary>
        /// Builds the tax domain only when the Tax addressee is processed by the distributor. Its
        /// items come only from the status file, one per Tax job state and named after that state's
        /// canton, so the domain has no items until plausibility notifications exist.
        /// </summary>
        private Domain CreateTaxDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            if (request?.Job?.Addressees?.Tax?.ProcessByDistributor == true)
            {
                var domain = new TaxDomain
                {
                    Name = Strings.txtWageStatement
                };

                if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                {
                    foreach (var jobState in (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.Tax)
                    {
                        var item = new TaxInstitution
                        {
                            Name = $"{Strings.txtCanton} {jobState.canton}",
                        };
                        item.Status = ReadJobStatus(jobState);
                        // Tax items never need a completion, whatever their job state.
                        item.Completion = new CompletionInfo
                        {
                            CompletionNeeded = false,
                        };
                        // The quittance is set only for a canton whose state is Success; for Error
                        // or Processing the item's result is null.
                        item.Result = ReadResult(jobState);
                        domain.Institutions.Add(item);
                    }
                }

                return domain;
            }

            return null;
        }

        /// <summary>
        /// Returns ProcessFinished from a Success state and null for any other state.
        /// </summary>
        private TaxQuittanceType ReadResult(TaxWorkingStateType taxCanton)
        {
            if(taxCanton.ItemElementName == ItemChoiceType3.Success)
            {
                var success = taxCanton.Item as TaxStateSuccessType;
                return success.ProcessFinished;
            }
            return null;
        }

        /// <summary>
        /// Builds the statistic domain with a single item under the fixed institution ID
        /// "#BfS-Statistic". The same string is used again below to find its result file, so the
        /// two must stay the same.
        /// </summary>
        private Domain CreateLseDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            if (request?.Job?.Addressees?.Statistic?.ProcessByDistributor == true)
            {
                var domain = new Domain
                {
                    Name = Strings.txtStatistic
                };

                var item = new LseInstitution
                {
                    Name = Strings.txtBFS,
                    InstitutionID = "#BfS-Statistic"
                };

                // This builder has no else branch: without notifications, status and completion
                // keep whatever values the new item starts with.
                if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                {
                    var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.Statistic;
                    item.Status = ReadJobStatus(jobState);
                    item.Completion = ReadCompletion(jobState);
                }

                // Example: request ID "R1" searches for files matching "*R1_3#BfS-Statistic.xml"
                // in the response folder.
                var result = ReadResultFile(request.RequestContext.RequestID, "#BfS-Statistic");

                if (result?.SalaryResult.Item.GetType() == typeof(StatisticSalaryResultType))
                {
                    item.Result = result.SalaryResult.Item as StatisticSalaryResultType;
                }

                domain.Institutions.Add(item);
                return domain;
            }

            return null;
        }

        /// <summary>
        /// Builds the KTG domain with one item per KTG selection processed by the distributor. The
        /// domain object is created up front but returned only if at least one selection qualified;
        /// otherwise null is returned and the yearly builder leaves the domain out.
        /// </summary>
        private Domain CreateKtgDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            bool processByDistributor = false;
            var domain = new Domain
            {
                Name = Strings.txtKTG
            };
            // A null Job, Addressees or KTG selection list gives an empty loop, and so a null
            // domain.
            foreach (var selection in request?.Job?.Addressees?.KTGAMC ?? Enumerable.Empty<ControlsMultiType>())
            {
                if (selection.ProcessByDistributor)
                {
                    processByDistributor = true;
                    var item = new KtgInstitution();

                    // Identification is copied from the company institution whose ID equals the
                    // selection's reference. If none matches, the item gets no name or
                    // identification but is still added; if several match, the last one wins.
                    foreach (var institution in request.SalaryDeclaration.Company.Institutions.KTGAMC)
                    {
                        if (institution.institutionID == selection.institutionIDRef)
                        {
                            item.Name = $"{Strings.txtInsuranceCompanyNo}: {institution.InsuranceID}";
                            item.InstitutionID = institution.institutionID;
                            item.CustomerIdentification = new BaseCustomerIdentificationMultiConsumerType
                            {
                                ContractIdentity = institution.ContractIdentity,
                                CustomerIdentity = institution.CustomerIdentity,
                                InsuranceCompanyName = institution.InsuranceCompanyName,
                                InsuranceID = institution.InsuranceID
                            };
                        }
                    }

                    // First with a predicate throws InvalidOperationException when the status has
                    // no KTG job state for this reference, and CreateFromFile then returns null
                    // for the whole file.
                    if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                    {
                        // Each selected KTG institution takes its own job state.
                        var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.KTGAMC.First(state => state.institutionIDRef == selection.institutionIDRef);
                        item.Status = ReadJobStatus(jobState);
                        item.Completion = ReadCompletion(jobState);
                    }

                    // The result file is looked up by the selection reference. Example: request
                    // "R1" and reference "K2" give the pattern "*R1_3K2.xml".
                    var result = ReadResultFile(request.RequestContext.RequestID, selection.institutionIDRef);

                    if (result?.SalaryResult.Item.GetType() == typeof(KTGAMCSalaryResultType))
                    {
                        item.Result = result.SalaryResult.Item as KTGAMCSalaryResultType;
                    }

                    domain.Institutions.Add(item);
                }
            }
            if (processByDistributor)
            {
                return domain;
            }

            return null;
        }

        /// <summary>
        /// Builds the UVGZ domain with the same scheme as the KTG builder: one item per processed
        /// UVGZ selection, and null when no selection is processed.
        /// </summary>
        private Domain CreateUvgzDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            bool processByDistributor = false;
            var domain = new Domain
            {
                Name = Strings.txtUVGZ
            };
            foreach (var selection in request?.Job?.Addressees?.UVGZLAAC ?? Enumerable.Empty<ControlsMultiType>())
            {
                if (selection.ProcessByDistributor)
                {
                    processByDistributor = true;
                    var item = new UvgzInstitution();

                    // Name and identification come from the UVGZ institution whose ID matches the
                    // reference; an item without a match is still added, with those fields unset.
                    foreach (var institution in request.SalaryDeclaration.Company.Institutions.UVGZLAAC)
                    {
                        if (institution.institutionID == selection.institutionIDRef)
                        {
                            item.Name = $"{Strings.txtInsuranceCompanyNo}: {institution.InsuranceID}";
                            item.InstitutionID = institution.institutionID;
                            item.CustomerIdentification = new BaseCustomerIdentificationMultiConsumerType
                            {
                                ContractIdentity = institution.ContractIdentity,
                                CustomerIdentity = institution.CustomerIdentity,
                                InsuranceCompanyName = institution.InsuranceCompanyName,
                                InsuranceID = institution.InsuranceID
                            };
                        }
                    }

                    // Matching the job state by reference keeps each insurer's state apart; a
                    // missing state for the reference makes First throw, which ends in
                    // CreateFromFile's catch.
                    if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                    {
                        // Each selected UVGZ institution takes its own job state.
                        var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.UVGZLAAC.First(state => state.institutionIDRef == selection.institutionIDRef);
                        item.Status = ReadJobStatus(jobState);
                        item.Completion = ReadCompletion(jobState);
                    }

                    // Only a result of the UVGZ result type is kept; any other result type in the
                    // file leaves the item's result unset.
                    var result = ReadResultFile(request.RequestContext.RequestID, selection.institutionIDRef);

                    if (result?.SalaryResult.Item.GetType() == typeof(UVGZLAACSalaryResultType))
                    {
                        item.Result = result.SalaryResult.Item as UVGZLAACSalaryResultType;
                    }

                    domain.Institutions.Add(item);
                }
            }
            if (processByDistributor)
            {
                return domain;
            }
            return null;
        }

        /// <summary>
        /// Builds the UVG domain in the same way: each selection processed by the distributor gives
        /// one item, and the domain is returned only if there is at least one such item.
        /// </summary>
        private Domain CreateUvgDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            bool processByDistributor = false;
            var domain = new Domain
            {
                Name = Strings.txtUVG
            };
            foreach (var selection in request?.Job?.Addressees?.UVGLAA ?? Enumerable.Empty<ControlsMultiType>())
            {
                if (selection.ProcessByDistributor)
                {
                    processByDistributor = true;
                    var item = new UvgInstitution();

                    // The last UVG institution whose ID equals the selection reference provides
                    // the item's name and identification.
                    foreach (var institution in request.SalaryDeclaration.Company.Institutions.UVGLAA)
                    {
                        if (institution.institutionID == selection.institutionIDRef)
                        {
                            item.Name = $"{Strings.txtInsuranceCompanyNo}: {institution.InsuranceID}";
                            item.InstitutionID = institution.institutionID;
                            item.CustomerIdentification = new BaseCustomerIdentificationMultiConsumerType
                            {
                                ContractIdentity = institution.ContractIdentity,
                                CustomerIdentity = institution.CustomerIdentity,
                                InsuranceCompanyName = institution.InsuranceCompanyName,
                                InsuranceID = institution.InsuranceID
                            };
                        }
                    }

                    // Status and completion remain unset when no plausibility notifications exist
                    // yet.
                    if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                    {
                        // Each selected UVG institution takes its own job state.
                        var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.UVGLAA.First(state => state.institutionIDRef == selection.institutionIDRef);
                        item.Status = ReadJobStatus(jobState);
                        item.Completion = ReadCompletion(jobState);
                    }

                    var result = ReadResultFile(request.RequestContext.RequestID, selection.institutionIDRef);

                    // A result file that holds a different result type is ignored for this item.
                    if (result?.SalaryResult.Item.GetType() == typeof(UVGLAASalaryResultType))
                    {
                        item.Result = result.SalaryResult.Item as UVGLAASalaryResultType;
                    }

                    domain.Institutions.Add(item);
                }
            }
            if (processByDistributor)
            {
                return domain;
            }
            return null;
        }

        /// <summary>
        /// Builds the FAK domain with one item per processed FAK selection; unlike the insurer
        /// domains, it takes the item's name and numbers from the FAK branch and customer numbers.
        /// </summary>
        private Domain CreateFakDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            bool processByDistributor = false;
            var domain = new Domain
            {
                Name = Strings.txtFAK
            };
            foreach (var selection in request?.Job?.Addressees?.FAKCAF ?? Enumerable.Empty<ControlsMultiType>())
            {
                if (selection.ProcessByDistributor)
                {
                    processByDistributor = true;
                    var item = new FakInstitution();

                    foreach (var institution in request.SalaryDeclaration.Company.Institutions.FAKCAF)
                    {
                        if (institution.institutionID == selection.institutionIDRef)
                        {
                            // The label for an insurance company number is shown with the FAK
                            // branch number.
                            item.Name = $"{Strings.txtInsuranceCompanyNo}: {institution.FAKCAFBranchNumber}";
                            item.BranchNumber = institution.FAKCAFBranchNumber;
                            item.CustomerNumber = institution.FAKCAFCustomerNumber;
                            item.InstitutionID = institution.institutionID;
                            item.CustomerIdentification = new FAKCAFCustomerIdentificationConsumerType
                            {
                                FAKCAFBranchNumber = institution.FAKCAFBranchNumber,
                                FAKCAFCustomerNumber = institution.FAKCAFCustomerNumber,
                                FAKCAFSubNumber = institution.FAKCAFSubNumber,
                                Comment = institution.Comment
                            };
                        }
                    }

                    // Each FAK item reads the job state whose reference matches its own selection.
                    if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                    {
                        // Each selected FAK institution takes its own job state.
                        var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.FAKCAF.First(state => state.institutionIDRef == selection.institutionIDRef);
                        item.Status = ReadJobStatus(jobState);
                        item.Completion = ReadCompletion(jobState);
                    }

                    var result = ReadResultFile(request.RequestContext.RequestID, selection.institutionIDRef);

                    // Only a FAK result is taken from the file, and the result file path is not
                    // recorded for FAK items.
                    if (result?.SalaryResult.Item.GetType() == typeof(FAKCAFSalaryResultType))
                    {
                        item.Result = result.SalaryResult.Item as FAKCAFSalaryResultType;
                    }

                    domain.Institutions.Add(item);
                }
            }
            if (processByDistributor)
            {
                return domain;
            }
            return null;
        }

        /// <summary>
        /// Builds the yearly AHV domain with one item per processed AHV selection. Each item's name
        /// and identification come from the first company AHV institution, while its InstitutionID
        /// and result file come from the selection reference.
        /// </summary>
        private Domain CreateAhvDomain(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            bool processByDistributor = false;
            var domain = new Domain
            {
                Name = Strings.txtAHV
            };
            foreach (var selection in request?.Job?.Addressees?.AHVAVS ?? Enumerable.Empty<ControlsMultiType>())
            {
                if (selection.ProcessByDistributor)
                {
                    processByDistributor = true;
                    // First throws when the company lists no AHV institution; the whole file then
                    // ends as null through CreateFromFile's catch.
                    var institution = request.SalaryDeclaration.Company.Institutions.AHVAVS.First();
                    var item = new AhvYearlyInstitution
                    {
                        Name = $"{Strings.txtAkBranchNo}: {institution.AKCCBranchNumber}",
                        BranchNumber = institution.AKCCBranchNumber,
                        CustomerNumber = institution.AKCCCustomerNumber,
                        InstitutionID = selection.institutionIDRef,
                        CustomerIdentification = new AHVAVSCustomerIdentificationConsumerType
                        {
                            AKCCBranchNumber = institution.AKCCBranchNumber,
                            AKCCCustomerNumber = institution.AKCCCustomerNumber,
                            AKCCSubNumber = institution.AKCCSubNumber,
                            Comment = institution.Comment
                        }
                    };

                    if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                    {
                        // Every AHV item reads the first AHV job state, without matching it to the
                        // selection reference.
                        var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.AHVAVS.First();
                        item.Status = ReadJobStatus(jobState);
                        item.Completion = ReadCompletion(jobState);
                    }
                    else
                    {
                        item.Status = null;
                        item.Completion = null;
                    }

                    var result = ReadResultFile(request.RequestContext.RequestID, selection.institutionIDRef);

                    if (result?.SalaryResult.Item.GetType() == typeof(AHVAVSSalaryResultType))
                    {
                        item.Result = result.SalaryResult.Item as AHVAVSSalaryResultType;
                        // The path is kept alongside the parsed result; GetResultFilename runs the
                        // same file search and returns the first matching path.
                        item.ResultFilename = GetResultFilename(request.RequestContext.RequestID, selection.institutionIDRef);
                    }

                    domain.Institutions.Add(item);
                }
            }
            if (processByDistributor)
            {
                return domain;
            }
            return null;
        }

        /// <summary>
        /// Builds a single withholding tax domain with one institution per TaxAtSource selection
        /// whose ProcessByDistributor is set.
        /// </summary>
        private IMessageInfos CreateQstMessage(DeclareSalaryRequest request, GetStatusFromDeclareSalaryResponse status)
        {
            // The header fields follow the same rules as in the other two message builders.
            var message = new QstMessage
            {
                RequestID = request.RequestContext.RequestID,
                TransmissionDate = request.RequestContext.TransmissionDate,
                JobFinished = status?.JobFinished == true,
                JobKey = ReadJobKey(request.RequestContext.RequestID),
                TestCase = request.RequestContext.TestCase != null,
                Filename = filename,
                Request = request,
                Status = ReadMessageStatus(status)
            };

            message.Domains.Add(new Domain
            {
                Name = Strings.txtQST
            });

            // The domain just added is fetched back so the loop can add one item per canton to it.
            var domain = message.Domains.First();

            // Job and Addressees are read without null checks; IsQst has already read them for
            // this request, so they are not null here.
            foreach (var selection in (request.Job.Addressees.TaxAtSource ?? Enumerable.Empty<ControlsMultiType>()).Where(selection => selection.ProcessByDistributor))
            {
                // The first seven characters of the reference are dropped and the rest is passed
                // to GetKanton. A reference shorter than seven characters throws
                // ArgumentOutOfRangeException, which CreateFromFile turns into null.
                string kanton = selection.institutionIDRef.Substring(7);

                CantonAddressType canton = Helper.Tools.GetKanton(kanton);

                // get the first payroll:
                var date = DateTime.Parse(request.SalaryDeclaration.Company.Staff.Where(per => per.TaxAtSourceSalaries != null).First().TaxAtSourceSalaries.First().CurrentMonth);

                // QstMonth is the same for every canton. It comes from the first staff member with
                // withholding tax salaries and that member's first entry, parsed with the current
                // culture's date rules; First throws if no staff member has such salaries.
                var item = new QstInstitution
                {
                    Name = $"{Strings.txtKSTV} {canton}",
                    Canton = canton,
                    InstitutionID = selection.institutionIDRef,
                    QstMonth = date
                };

                // Identification is taken from the TaxAtSource institution with the same ID as the
                // selection; without a match it stays unset.
                foreach (var institution in request.SalaryDeclaration.Company.Institutions.TaxAtSource)
                {
                    if (institution.institutionID == selection.institutionIDRef)
                    {
                        item.CustomerIdentification = new TaxAtSourceCustomerIdentificationConsumerType
                        {
                            CantonID = institution.CantonID,
                            CustomerIdentity = institution.CustomerIdentity,
                            PayrollUnit = institution.PayrollUnit
                        };
                    }
                }

                // Without plausibility notifications, status and completion are explicitly
                // cleared.
                if (status?.PlausibilityState.Item.GetType() == typeof(PlausibleNotificationsType))
                {
                    // Each canton takes its own withholding tax job state.
                    var jobState = (status.PlausibilityState.Item as PlausibleNotificationsType).JobState.TaxAtSource.First(state => state.institutionIDRef == selection.institutionIDRef);
                    item.Status = ReadJobStatus(jobState);
                    item.Completion = ReadCompletion(jobState);
                }
                else
                {
                    item.Status = null;
                    item.Completion = null;
                }

                // Unlike the job state, the result file is looked up by "#" plus the canton's
                // string form, not by the selection reference, so the file name must use that
                // form.
                var result = ReadResultFile(request.RequestContext.RequestID, "#" + canton.ToString());
                if (result?.SalaryResult.Item.GetType() == typeof(TaxAtSourceSalaryResultType))
                {
                    item.Result = result.SalaryResult.Item as TaxAtSourceSalaryResultType;
                }

                domain.Institutions.Add(item);

            }

            return message;
        }


        /// <summary>
        /// Finds elements at any depth with the given local name in the declaration service
        /// namespace, as a lazily cast sequence.
        /// </summary>
        private IEnumerable<XmlNode> NodesByName(XmlDocument document, string name)
        {
            return document.GetElementsByTagName(name, Program.ELMMain.NamespaceURI_DeclarationServiceTypes).Cast<XmlNode>();
        }

        /// <summary>
        /// Both tests must hold: an AHV selection processed by the distributor and AHV income
        /// totals of zero.
        /// </summary>
        private bool IsAhvChangeMessage(DeclareSalaryRequest request)
        {
            return IsAhv(request) && IsAhvChange(request);
        }

        /// <summary>
        /// True as soon as one AHV selection is processed by the distributor; a null or empty
        /// selection array gives false. A null Job or Addressees throws.
        /// </summary>
        private bool IsAhv(DeclareSalaryRequest request)
        {
            ControlsMultiType[] ahvSelections = request.Job.Addressees.AHVAVS;
            if (ahvSelections != null && ahvSelections.Count() > 0)
            {
                foreach (var selection in ahvSelections)
                {
                    if (selection.ProcessByDistributor)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sums TotalAHVAVSIncomes over every AHV total and calls the declaration a change only
        /// when the sum is exactly zero. Example: totals of 1200.50 and -1200.50 sum to 0 and count
        /// as a change; an empty list also gives 0 and true.
        /// </summary>
        private bool IsAhvChange(DeclareSalaryRequest request)
        {
            decimal amount = 0;
            foreach (var item in request.SalaryDeclaration.Company.SalaryTotals.AHVAVSTotals)
            {
                amount += item.TotalAHVAVSIncomes;
            }
            return (amount == 0);
        }

        /// <summary>
        /// Uses the same rule as IsAhv, applied to the TaxAtSource selections.
        /// </summary>
        private bool IsQst(DeclareSalaryRequest request)
        {
            ControlsMultiType[] qstSelections = request.Job.Addressees.TaxAtSource;
            if (qstSelections != null && qstSelections.Count() > 0)
            {
                foreach (var selection in qstSelections)
                {
                    if (selection.ProcessByDistributor)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the job key from the first response file matching "*&lt;requestID&gt;_1.xml".
        /// Example: request "R1" gives "*R1_1.xml". Returns null when no such file exists or it has
        /// no JobKey element. Being static, it depends only on the response folder and needs no
        /// instance.
        /// </summary>
        internal static string ReadJobKey(string requestID)
        {
            var jobResponseFiles = Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*" + requestID + "_1.xml");
            if (jobResponseFiles.Count() == 0)
            {
                return null;
            }

            // search for the job key in the _1 file

            XmlDocument jobResponse = new XmlDocument();
            jobResponse.Load(jobResponseFiles.First());

            // The single-argument lookup matches elements whose qualified name is exactly JobKey,
            // and only the first one found is used.
            var nodes = jobResponse.GetElementsByTagName("JobKey");

            if (nodes.Count > 0)
            {
                return nodes[0].InnerText;
            }
            return null;
        }

        /// <summary>
        /// Deserializes the status response from the first file matching
        /// "*&lt;requestID&gt;_2*.xml"; the wildcard after _2 also lets names with a suffix match.
        /// Returns null when no file is found or the file lacks the response element.
        /// </summary>
        private GetStatusFromDeclareSalaryResponse ReadStatusFile(string requestID)
        {
            // Search for the status response file.
            var statusFiles = Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*" + requestID + "_2*.xml", SearchOption.TopDirectoryOnly);

            if (statusFiles.Count() > 0)
            {
                XmlDocument statusmessage = new XmlDocument();
                statusmessage.Load(statusFiles.First());

                var nodes = statusmessage.GetElementsByTagName("GetStatusFromDeclareSalaryResponse", Program.ELMMain.NamespaceURI_DeclarationServiceTypes);

                if (nodes.Count > 0)
                {
                    // The serializer's default namespace is taken from the element that was found,
                    // so it reads the element in whatever namespace it carries.
                    var ser = new XmlSerializer(typeof(GetStatusFromDeclareSalaryResponse), nodes[0].NamespaceURI);

                    using (StringReader reader = new StringReader(nodes[0].OuterXml))
                    {
                        return ser.Deserialize(reader) as GetStatusFromDeclareSalaryResponse;
                    }
                }
                else
                {
                    // A status file without the response element only pauses a debugger if one is
                    // attached; the method then returns null.
                    if (Debugger.IsAttached) Debugger.Break();
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for "*&lt;requestID&gt;_3&lt;institutionID&gt;.xml". Example: request "R1" and
        /// institution "A5" give "*R1_3A5.xml". Files without the response element are skipped, and
        /// the first one that has it is deserialized and returned.
        /// </summary>
        private GetResultFromDeclareSalaryResponse ReadResultFile(string requestID, string institutionID)
        {
            // Search for the result response file.
            var resultFiles = Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*" + requestID + "_3" + institutionID + ".xml", SearchOption.TopDirectoryOnly);

            if (resultFiles.Count() > 0)
            {
                foreach (var file in resultFiles)
                {
                    XmlDocument resultMessage = new XmlDocument();
                    resultMessage.Load(file);

                    var nodes = resultMessage.GetElementsByTagName("GetResultFromDeclareSalaryResponse", Program.ELMMain.NamespaceURI_DeclarationServiceTypes);

                    if (nodes.Count > 0)
                    {
                        var ser = new XmlSerializer(typeof(GetResultFromDeclareSalaryResponse), nodes[0].NamespaceURI);

                        using (StringReader reader = new StringReader(nodes[0].OuterXml))
                        {
                            return ser.Deserialize(reader) as GetResultFromDeclareSalaryResponse;
                        }
                    }
                    else
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Runs the same search as ReadResultFile and returns the first matching path, or null when
        /// nothing matches.
        /// </summary>
        private string GetResultFilename(string requestID, string institutionID)
        {
            // Search for the result response file.
            var resultFiles = Directory.GetFiles(Program.ELMMain.Transm.ResponseXmlPath, "*" + requestID + "_3" + institutionID + ".xml", SearchOption.TopDirectoryOnly);
            if (resultFiles.Count() > 0)
            {
                return resultFiles.First();
            }
            return null;
        }

        /// <summary>
        /// A null status gives a MessageStatus with its default values. Otherwise an EmptyType
        /// plausibility item means checking has not finished, and any other item is read as
        /// PlausibleNotificationsType.
        /// </summary>
        private MessageStatus ReadMessageStatus(GetStatusFromDeclareSalaryResponse status)
        {
            if (status == null)
            {
                return new MessageStatus();
            }

            var message = new MessageStatus
            {
                JobFinished = status.JobFinished,
                Plausibility = new MessageStatus.PlausibilityState()
            };
            var plausibility = status.PlausibilityState.Item;
            if (plausibility.GetType() == typeof(EmptyType))
            {
                message.Plausibility.CheckingFinished = false;
            }
            else
            {
                message.Plausibility.CheckingFinished = true;
                var notifications = plausibility as PlausibleNotificationsType;

                // A null or empty Info array is replaced by an empty sequence, so consumers can
                // enumerate infos without null checks; warnings are handled the same way below.
                if (notifications.Info?.Count() > 0)
                {
                    message.Plausibility.Infos = notifications.Info;
                }
                else
                {
                    message.Plausibility.Infos = Enumerable.Empty<NotificationType1>();
                }

                if (notifications.Warning?.Count() > 0)
                {
                    message.Plausibility.Warnings = notifications.Warning;
                }
                else
                {
                    message.Plausibility.Warnings = Enumerable.Empty<NotificationType1>();
                }
            }

            return message;
        }

        /// <summary>
        /// Converts a job state into a JobStatus whose Progress mirrors the chosen element. For
        /// Error it fills fault details, falling back to FaultCodeType.Other and empty lists when
        /// FaultInformation or its lists are absent; for Success it copies the response code, infos
        /// and warnings.
        /// </summary>
        private JobStatus ReadJobStatus(WorkingStateType jobState)
        {
            var model = new JobStatus
            {
                Progress = jobState.ItemElementName
            };
            switch (jobState.ItemElementName)
            {
                case ItemChoiceType2.Error:
                    var data = jobState.Item as ErrorResponseType;
                    var fault = data.FaultInformation?.FaultState;
                    model.Progress = ItemChoiceType2.Error;
                    model.Error = new JobStatus.StatusError
                    {
                        Code = fault?.Code ?? FaultCodeType.Other,
                        Infos = fault?.Info ?? Enumerable.Empty<NotificationType1>(),
                        Warnings = fault?.Warning ?? Enumerable.Empty<NotificationType1>(),
                        Errors = fault?.Error ?? Enumerable.Empty<NotificationType1>(),
                        EndUserInformation = data.EndUserInformation,
                        DetailInformation = data.DetailInformation
                    };
                    break;
                case ItemChoiceType2.Processing:
                    model.Progress = ItemChoiceType2.Processing;
                    break;
                case ItemChoiceType2.Success:
                    var sdata = jobState.Item as SuccessResponseType;
                    model.Success = new JobStatus.StatusSuccess
                    {
                        Code = sdata.ResponseState.Code,
                        Infos = sdata.ResponseState.Info ?? Enumerable.Empty<NotificationType1>(),
                        Warnings = sdata.ResponseState.Warning ?? Enumerable.Empty<NotificationType1>()
                    };
                    break;
            }
            return model;
        }

        /// <summary>
        /// Variant for tax job states. Progress starts as the ItemChoiceType3 value cast to
        /// ItemChoiceType2 by its numeric value; the Error and Processing cases then set it
        /// explicitly, while Success keeps the cast value.
        /// </summary>
        private JobStatus ReadJobStatus(TaxWorkingStateType jobState)
        {
            var model = new JobStatus
            {
                Progress = (ItemChoiceType2)jobState.ItemElementName
            };
            switch (jobState.ItemElementName)
            {
                case ItemChoiceType3.Error:
                    var data = jobState.Item as ErrorResponseType;
                    var fault = data.FaultInformation?.FaultState;
                    model.Progress = ItemChoiceType2.Error;
                    model.Error = new JobStatus.StatusError
                    {
                        Code = fault?.Code ?? FaultCodeType.Other,
                        Infos = fault?.Info ?? Enumerable.Empty<NotificationType1>(),
                        Warnings = fault?.Warning ?? Enumerable.Empty<NotificationType1>(),
                        Errors = fault?.Error ?? Enumerable.Empty<NotificationType1>(),
                        EndUserInformation = data.EndUserInformation,
                        DetailInformation = data.DetailInformation
                    };
                    break;
                case ItemChoiceType3.Processing:
                    model.Progress = ItemChoiceType2.Processing;
                    break;
                case ItemChoiceType3.Success:
                    // Tax success states carry TaxStateSuccessType rather than
                    // SuccessResponseType, so the response state is read from that type.
                    var sdata = jobState.Item as TaxStateSuccessType;
                    model.Success = new JobStatus.StatusSuccess
                    {
                        Code = sdata.ResponseState.Code,
                        Infos = sdata.ResponseState.Info ?? Enumerable.Empty<NotificationType1>(),
                        Warnings = sdata.ResponseState.Warning ?? Enumerable.Empty<NotificationType1>()
                    };
                    break;
            }
            return model;
        }

        /// <summary>
        /// Returns completion data only for a Success state and null otherwise. When
        /// CompletionAndResult is present, completion is needed and URL, expiry date and
        /// credentials come from it; otherwise the credentials come from Result. An invalid URL
        /// makes new Uri throw UriFormatException.
        /// </summary>
        private CompletionInfo ReadCompletion(WorkingStateType jobState)
        {
            if (jobState.ItemElementName != ItemChoiceType2.Success)
            {
                return null;
            }
            var sdata = jobState.Item as SuccessResponseType;

            if (sdata.CompletionAndResult != null)
            {
                return new CompletionInfo
                {
                    CompletionNeeded = true,
                    URL = new Uri(sdata.CompletionAndResult.Completion.Url),
                    ExpiryDate = sdata.CompletionAndResult.Completion.ExpiryDate,
                    AccessKey = sdata.CompletionAndResult.Credentials.Key,
                    Password = sdata.CompletionAndResult.Credentials.Password
                };
            }

            return new CompletionInfo
            {
                CompletionNeeded = false,
                AccessKey = sdata.Result.Credentials.Key,
                Password = sdata.Result.Credentials.Password
            };
        }
    }
}
