/*
 * Builds salary declarations from the sample payroll with SalaryDeclaration.DoSwissdec, saves them
 * signed through the transmitter, then drops hand-built status and result replies into the
 * response folder and reads the whole message back with MessageDeserializer. The assertions check
 * which institutions each domain lists and what Progress and result text each one gets from those
 * replies. A message object reflects the files only as they were when it was read, so every test
 * re-reads after each reply it writes. Reply names the file after the request, while Status,
 * State, Note and Result build the reply objects that Reply serializes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Xml;
using System.Xml.Serialization;
using ELMStart.DataProcessing;
using ELMStart.ELM;
using ELMStart.Model;
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// Declarations computed from the sample payroll, saved in the request folder and read back
    /// through MessageDeserializer together with status and result replies kept beside them.
    /// </summary>
    public class SchemaTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test resets the settings folder and
        /// replaces Program.ELMMain; main is that same object.
        /// </summary>
        private readonly ElmMain main = SampleProgram.Start();

        [Fact]
        public void AYearlyMessageShowsEveryInstitutionWithItsStatusAndResult()
        {
            // The filter as CreateYearlyMsg fills it with every domain checked and no person unticked.
            IMessageInfos message = Save(new FilterData { Do_AHV = true, Do_FAK = true, Do_KTG = true, Do_UVG = true, Do_UVGZ = true, Do_WageStmt = true, Do_LSE = true, CommonNote = string.Empty });
            // The expected quittances and result texts below are taken from these declared totals
            // rather than written as literals.
            SalaryTotalsType totals = message.Request.SalaryDeclaration.Company.SalaryTotals;

            Assert.IsType<AnnualSalaryMessage>(message);
            // The four persons of the sample payroll, in staff order.
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, message.Request.SalaryDeclaration.Company.Staff.Select(p => p.Particulars.EmployeeNumber));
            // The tax domain is the last domain but lists no institution yet; its cantons appear
            // only once a status names them.
            Assert.Equal(new[] { "AhvYearlyInstitution #AHV-AVS", "FakInstitution #001.000", "FakInstitution #025.000", "UvgInstitution #SUVA", "UvgzInstitution #AXA", "KtgInstitution #SWICA", "LseInstitution #BfS-Statistic" }, Institutions(message));
            Assert.IsType<TaxDomain>(message.Domains.Last());

            // The status goes into the _2 file; FAK lists fund 025 before 001 to show that states
            // are matched by institutionIDRef, not by position.
            Reply(message, "_2", Status(new JobStateType
            {
                AHVAVS = new[] { State(true, "#AHV-AVS") },
                // Each fund shows its own job state, whatever the order of the reply.
                FAKCAF = new[] { new WorkingStateType { ItemElementName = ItemChoiceType2.Processing, Item = new EmptyType(), institutionIDRef = "#025.000" }, State(false, "#001.000") },
                UVGLAA = new[] { new WorkingStateType { ItemElementName = ItemChoiceType2.Processing, Item = new EmptyType(), institutionIDRef = "#SUVA" } },
                UVGZLAAC = new[] { State(true, "#AXA") },
                KTGAMC = new[] { State(true, "#SWICA") },
                Statistic = State(false),
                Tax = new[] { CantonAddressType.ZH, CantonAddressType.GE }.Select(canton => new TaxWorkingStateType
                {
                    canton = canton,
                    ItemElementName = ItemChoiceType3.Success,
                    Item = new TaxStateSuccessType { ResponseState = new ResponseStateType { Code = ResponseCodeType.Accepted }, ProcessFinished = new TaxQuittanceType { NumberOfTaxSalaryTags = 2 } }
                }).ToArray()
            }));
            // Re-read so the _2 file just written is taken into the message.
            message = Read(message);

            MessageStatus status = ((AnnualSalaryMessage)message).Status;
            Assert.True(message.JobFinished);
            // The one Info and one Warning note that Status adds to every status reply.
            Assert.Equal("Info", status.Plausibility.Infos.Single().Description);
            Assert.Equal("Warning", status.Plausibility.Warnings.Single().Description);
            // The two Tax canton states of the status (ZH, GE) have become the tax domain's
            // institutions.
            Assert.Equal(new[] { typeof(TaxInstitution), typeof(TaxInstitution) }, message.Domains.Last().Institutions.Select(i => i.GetType()));
            // Traced in institution order: AHV, AXA and SWICA got State(true) (completion page)
            // and read Status; fund 001 and the statistic got State(false) (result login) and read
            // Completion; 025 and SUVA are Processing and read Status; both tax cantons succeeded
            // with a quittance and read Result.
            Assert.Equal("Status Completion Status Status Status Status Completion Result Result", string.Join(" ", message.Domains.SelectMany(d => d.Institutions).Select(i => i.Progress)));
            // The tax quittance declared NumberOfTaxSalaryTags = 2, which the first canton's
            // result text ends with.
            Assert.Contains(message.Domains.Last().Institutions.First().ResultText(), line => line["message"].EndsWith(": 2"));

            // The results as an institution computes them from the declared totals.
            Result(message, "#AHV-AVS", new AHVAVSSalaryResultType
            {
                Info = new[] { Note("AHV " + totals.AHVAVSTotals.Single().TotalAHVAVSIncomes) },
                ItemElementName = ItemChoiceType4.AHVAVSSalary,
                Item = new AHVAVSSuccessType { Items = new object[] { new DateTime(2025, 1, 31), new AHVAVSSummaryType { NumberOfPersonTags = 4 } } }
            });
            // One result file per fund, suffixed _3 plus its institutionIDRef, echoing that fund's
            // declared per-canton totals as the quittance.
            foreach (FAKCAFTotalsType fak in totals.FAKCAFTotals)
            {
                Result(message, fak.institutionIDRef, new FAKCAFSalaryResultType { ItemElementName = ItemChoiceType8.Success, Item = new FAKCAFSuccessType { FAKCAFQuittanceWithoutCompletion = fak.TotalFAKCAFPerCanton } });
            }
            UVGLAATotalsType uvg = totals.UVGLAATotals.Single();
            // The accident insurer's quittance copies the declared person counts and totals, so
            // the result text can be compared with the declaration.
            Result(message, uvg.institutionIDRef, new UVGLAASalaryResultType
            {
                ItemElementName = ItemChoiceType5.UVGLAASuccess,
                Item = new UVGLAASuccessType { UVGLAAQuittanceWithoutCompletion = new UVGLAATotalsConsumerType { NumberOfFemalePersons = uvg.NumberOfFemalePersons, NumberOfMalePersons = uvg.NumberOfMalePersons, UVGLAABranchTotals = uvg.UVGLAABranchTotals, UVGLAAMasterTotal = uvg.UVGLAAMasterTotal } }
            });
            UVGZLAACTotalsType uvgz = totals.UVGZLAACTotals.Single();
            Result(message, uvgz.institutionIDRef, new UVGZLAACSalaryResultType
            {
                ItemElementName = ItemChoiceType6.UVGZLAACSuccess,
                Item = new UVGZLAACSuccessType { UVGZLAACQuittanceWithoutCompletion = new UVGZLAACTotalsConsumerType { UVGZLAACCategoryTotals = uvgz.UVGZLAACCategoryTotals, UVGZLAACMasterTotal = uvgz.UVGZLAACMasterTotal } }
            });
            KTGAMCTotalsType ktg = totals.KTGAMCTotals.Single();
            Result(message, ktg.institutionIDRef, new KTGAMCSalaryResultType
            {
                ItemElementName = ItemChoiceType7.Success,
                Item = new KTGAMCSuccessType { KTGAMCQuittanceWithoutCompletion = new KTGAMCTotalsConsumerType { KTGAMCCategoryTotals = ktg.KTGAMCCategoryTotals } }
            });
            // The statistic result carries no figures; the assertion below only needs it to reach
            // Result.
            Result(message, "#BfS-Statistic", new StatisticSalaryResultType { Item = new StatisticSuccessType() });
            // Re-read so all the _3 result files are picked up.
            message = Read(message);

            // This includes the two tax cantons, whose result came with the status rather than
            // from a _3 file.
            Assert.All(message.Domains.SelectMany(d => d.Institutions), institution =>
            {
                Assert.Equal(Progress.Result, institution.Progress);
                Assert.NotEmpty(institution.ResultText());
            });
            Assert.Contains(ResultText(message, "#AHV-AVS"), text => text.Contains(totals.AHVAVSTotals.Single().TotalAHVAVSIncomes.ToString()));
            // FAKCAFTotals[1] is fund 025, matching the institution order asserted above (001
            // before 025).
            Assert.Contains(ResultText(message, "#025.000"), text => text.Contains(totals.FAKCAFTotals[1].TotalFAKCAFPerCanton.Single().TotalFAKCAFContributorySalary.ToString()));
            Assert.Contains(ResultText(message, "#SWICA"), text => text.Contains(ktg.KTGAMCCategoryTotals[0].FemaleTotal.ToString()));
            Assert.Contains(ResultText(message, "#AXA"), text => text.Contains(uvgz.UVGZLAACCategoryTotals[0].MaleTotal.ToString()));
            Assert.Contains(ResultText(message, "#SUVA"), text => text.Contains(uvg.UVGLAAMasterTotal.ToString()));
        }

        /// <summary>
        /// Withholding tax for one month with two cantons: job states per canton, then results per
        /// canton, then a canton dropped from the request.
        /// </summary>
        [Fact]
        public void AWithholdingTaxMessageShowsEachCantonWithItsStatusAndResult()
        {
            // The filter as CreateQstMsg fills it for March with two cantons ticked.
            IMessageInfos message = Save(new FilterData { Do_QST = true, Qst_Month = new DateTime(2024, 3, 1), Qst_Kt_ZH = true, Qst_Kt_GE = true, CommonNote = string.Empty });
            // One totals entry per ticked canton; the next assertion shows the institutions follow
            // their order and IDs.
            TaxAtSourceTotalsType[] totals = message.Request.SalaryDeclaration.Company.SalaryTotals.TaxAtSourceTotals;

            Assert.IsType<QstMessage>(message);
            Assert.Equal(totals.Select(t => "QstInstitution " + t.institutionIDRef), Institutions(message));

            // Each canton shows its own job state: the last canton's job was refused.
            WorkingStateType refused = new WorkingStateType { ItemElementName = ItemChoiceType2.Error, Item = new ErrorResponseType(), institutionIDRef = totals.Last().institutionIDRef };
            // Reply order is refused (last canton) then accepted (first canton); with two cantons
            // this covers both, and the assertion shows the institutions keep declaration order,
            // giving Completion then Error.
            Reply(message, "_2", Status(new JobStateType { TaxAtSource = totals.Take(1).Select(t => State(false, t.institutionIDRef)).Prepend(refused).ToArray() }));
            Assert.Equal(new[] { Progress.Completion, Progress.Error }, Read(message).Domains.Single().Institutions.Select(institution => institution.Progress).ToArray());

            // Same suffix, so this status overwrites the previous _2 file and both cantons become
            // Completion.
            Reply(message, "_2", Status(new JobStateType { TaxAtSource = totals.Select(t => State(false, t.institutionIDRef)).ToArray() }));
            message = Read(message);
            Assert.All(message.Domains.Single().Institutions, institution => Assert.Equal(Progress.Completion, institution.Progress));

            foreach (TaxAtSourceTotalsType total in totals)
            {
                // The quittance echoes the declared month, correction and year totals.
                var quittance = new TaxAtSourceTotalsConsumerType { TotalMonth = total.TotalMonth, CorrectionMonth = total.CorrectionMonth, TotalYear = total.TotalYear };
                // Every person's current salary is confirmed.
                var confirmed = new TaxAtSourcePersonsType { Person = new[] { new TaxAtSourcePersonType { EmployeeNumber = "1002", TaxAtSourceSalaries = new[] { new TaxAtSourceSalaryConsumerType { CurrentConfirmed = new EmptyType1() } } } } };
                // The file suffix is "#" plus the institutionIDRef with its first seven characters
                // dropped, while the assertions below look institutions up by the full
                // institutionIDRef.
                Result(message, "#" + total.institutionIDRef.Substring(7), new TaxAtSourceSalaryResultType { Item = new TaxAtSourceResultSuccessType { Items = new object[] { new DateTime(2024, 4, 10), quittance, confirmed } } });
            }
            message = Read(message);

            Assert.All(message.Domains.Single().Institutions, institution => Assert.Equal(Progress.Result, institution.Progress));
            foreach (TaxAtSourceTotalsType total in totals)
            {
                // The month's withholding total must appear formatted with the application's
                // culture.
                Assert.Contains(ResultText(message, total.institutionIDRef), text => text.Contains(total.TotalMonth.TotalTaxAtSource.ToString(main.AppCulture)));
                Assert.Contains(ResultText(message, total.institutionIDRef), text => text.Contains(": 1002"));
            }

            // A canton that the declaration does not give the distributor to process is not listed.
            message.Request.Job.Addressees.TaxAtSource[0].ProcessByDistributor = false;
            // Transm.RequestFilename is still the one Save set, so this rewrites the same request
            // file that message.Filename names.
            main.Transm.SaveRequest(ProtectionLevel.Sign, message.Request);
            // Only the second canton is left after the request is re-read.
            Assert.Equal(new[] { totals[1].institutionIDRef }, Read(message).Domains.Single().Institutions.Select(institution => institution.InstitutionID));
        }

        /// <summary>
        /// The request computed as the dialogs do it, saved as they save it, read as the message tree reads it.
        /// </summary>
        private IMessageInfos Save(FilterData filter)
        {
            // The request ID is used as the request and response file name, so it must be set
            // before SaveRequest.
            DeclareSalaryRequest request = new SalaryDeclaration().DoSwissdec(filter);
            main.Transm.SetRequestResponseFileName(request.RequestContext.RequestID);
            main.Transm.SaveRequest(ProtectionLevel.Sign, request);
            // Read back from the file rather than from the request object, as the message tree
            // does.
            return new MessageDeserializer(main.Transm.RequestFilename).CreateFromFile();
        }

        private static IMessageInfos Read(IMessageInfos message)
        {
            // A fresh read of the request file and whatever replies exist beside it.
            return new MessageDeserializer(message.Filename).CreateFromFile();
        }

        private static IEnumerable<string> Institutions(IMessageInfos message)
        {
            // Type name plus ID, so a test can check both which institution class was built and
            // for which ID.
            return message.Domains.SelectMany(d => d.Institutions).Select(i => i.GetType().Name + " " + i.InstitutionID);
        }

        private static IEnumerable<string> ResultText(IMessageInfos message, string institutionId)
        {
            // Single throws if no institution, or more than one, has this ID.
            return message.Domains.SelectMany(d => d.Institutions).Single(i => i.InstitutionID == institutionId).ResultText().Select(line => line["message"]);
        }

        /// <summary>
        /// A reply as ElmTransmitter keeps it: the reply element alone, in the response folder,
        /// named after the request file plus the suffix (_2 status, _3&lt;institution&gt; result).
        /// </summary>
        private void Reply(IMessageInfos message, string suffix, object reply)
        {
            // The serializer writes straight into the document, so its root is the reply element
            // itself.
            var document = new XmlDocument { PreserveWhitespace = true };
            // Disposing this writer commits the written nodes to the document; Save must come
            // after the using block.
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                new XmlSerializer(reply.GetType()).Serialize(writer, reply);
            }
            // Example: a request file named R.xml with suffix _2 gives R_2.xml in the response
            // folder; a second reply with the same suffix replaces the first.
            document.Save(Path.Combine(main.Transm.ResponseXmlPath, Path.GetFileNameWithoutExtension(message.Filename) + suffix + ".xml"));
        }

        private void Result(IMessageInfos message, string institutionId, object result)
        {
            // A result reply wraps the institution's result in GetResultFromDeclareSalaryResponse.
            Reply(message, "_3" + institutionId, new GetResultFromDeclareSalaryResponse { SalaryResult = new SalaryResultType { Item = result } });
        }

        private static GetStatusFromDeclareSalaryResponse Status(JobStateType jobs)
        {
            var notifications = new PlausibleNotificationsType { Info = new[] { Note("Info") }, Warning = new[] { Note("Warning") }, JobState = jobs };
            // Every status says the job is finished and carries the same Info and Warning notes.
            return new GetStatusFromDeclareSalaryResponse { JobFinished = true, PlausibilityState = new PlausibilityStateType { Item = notifications } };
        }

        /// <summary>
        /// An accepted job: an insurance that needs its completion gets the page, the others their login.
        /// </summary>
        private static WorkingStateType State(bool completion, string institutionId = null)
        {
            var credentials = new CredentialsType { Key = "key", Password = "password" };
            var success = new SuccessResponseType { ResponseState = new ResponseStateType { Code = ResponseCodeType.Accepted } };
            if (completion)
            {
                // The completion page expires 30 days after today, so it is still valid whenever
                // the test runs.
                success.CompletionAndResult = new CompletionAndResultType { Completion = new CompletionType { Url = "http://127.0.0.1/completion", ExpiryDate = DateTime.Today.AddDays(30) }, Credentials = credentials };
            }
            else
            {
                success.Result = new ResultType { Credentials = credentials };
            }
            // institutionId stays null for the statistic, which has a single state rather than one
            // per institution.
            return new WorkingStateType { ItemElementName = ItemChoiceType2.Success, Item = success, institutionIDRef = institutionId };
        }

        private static NotificationType1 Note(string text)
        {
            // Its Description is the text the tests find in the plausibility infos, warnings and
            // result lines.
            return new NotificationType1 { QualityLevel = QualityLevelType.Info, DescriptionCode = "1", Description = text };
        }
    }
}
