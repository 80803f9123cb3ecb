/*
 * Turns the state of one salary report sent to an insurer into display rows keyed icon,
 * institutionId and message. It follows the same rules as FakInstitution but works over
 * ItemChoiceType7 results. Status, Completion and Result are the inputs: CompletionStatus,
 * ResultPending, ResultFinished and ResultHasErrors derive flags from them, and Progress ranks
 * those flags into one stage. Details yields status, completion and result rows. ResultText yields
 * the notifications and, on success, female, male and overall totals per category, each row
 * labelled with the insurer's name and insurance ID.
 */
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Plugin.Report.Ktg;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class KtgInstitution : IInstitution
    {
        public string Name { get; set; }

        public string InstitutionID { get; set; }

        /// <summary>
        /// Rebuilt on each enumeration. Every row reads Id, so CustomerIdentification must be set
        /// before these rows are read, although the derived flags and Progress do not use it.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                var detail = new Dictionary<string, string> { { "icon", (Status?.Icon() ?? "info") }, { "institutionId", this.Id } };
                // A null Status, or a null text from Status.ToString, falls back to the
                // request-status text and then to an empty string.
                detail["message"] = Status?.ToString() ?? MessageTexts.RequestStatus ?? "";
                yield return detail;
                // Adds one completion row for each of the four handled completion states.
                switch (CompletionStatus)
                {
                    case CompletionInfo.Status.Expired:
                        yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", this.Id }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                    case CompletionInfo.Status.NotNeededd:
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", CompletionInfo.NoCompletion } };
                        break;
                    case CompletionInfo.Status.Ok:
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", CompletionInfo.CompletionOk } };
                        break;
                    case CompletionInfo.Status.Pending:
                        yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", this.Id }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                }
                if (Result != null)
                {
                    // Five result kinds each add one row; any other ItemElementName adds no result
                    // row.
                    switch (Result.ItemElementName)
                    {
                        case ItemChoiceType7.PendingProcessingByThirdParty:
                            yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", this.Id }, { "message", MessageTexts.AwaitCompletion } };
                            break;
                        case ItemChoiceType7.Error:
                            var error = Result.Item as ErrorResponseType;
                            yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", this.Id }, { "message", MessageTexts.ErrorInData + " " + error.EndUserInformation } };
                            break;
                        case ItemChoiceType7.NotSupported:
                            yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", this.Id }, { "message", MessageTexts.ErrorNotSupported } };
                            break;
                        case ItemChoiceType7.Processing:
                            var processing = Result.Item as KTGAMCProcessingType;
                            // A Processing result shows the wait icon and the expected
                            // availability written as dd.MM.yyyy.
                            yield return new Dictionary<string, string>() { { "icon", "wait" }, { "institutionId", this.Id }, { "message", MessageTexts.Processing + " " + processing.ExpectedAvailability.ToString("dd.MM.yyyy") } };
                            break;
                        case ItemChoiceType7.Success:
                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", MessageTexts.ResultSuccess ?? "" } };
                            break;
                    }
                }
            }
        }

        public JobStatus Status { get; set; }

        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// A Result in Processing or Success is checked before expiry, so a needed completion
        /// counts as Ok once the result has moved on, even past its deadline. Without such a
        /// result, an expired completion gives Expired and any other gives Pending.
        /// </summary>
        public CompletionInfo.Status CompletionStatus
        {
            get
            {
                if (Completion == null || !Completion.CompletionNeeded)
                {
                    return CompletionInfo.Status.NotNeededd;
                }
                if (Result != null)
                {
                    if (Result.ItemElementName == ItemChoiceType7.Processing || Result.ItemElementName == ItemChoiceType7.Success)
                    {
                        return CompletionInfo.Status.Ok;
                    }
                }
                if (Completion.IsExpired())
                {
                    return CompletionInfo.Status.Expired;
                }
                return CompletionInfo.Status.Pending;
            }
        }

        public KTGAMCSalaryResultType Result { get; set; }

        public BaseCustomerIdentificationMultiConsumerType CustomerIdentification { get; set; }

        /// <summary>
        /// Example: Status Success, completion Pending and Result PendingProcessingByThirdParty
        /// return true; the same with Result Success returns false.
        /// </summary>
        public bool ResultPending
        {
            get
            {
                if (Status?.Progress != ItemChoiceType2.Success || CompletionStatus == CompletionInfo.Status.Expired)
                {
                    return false;
                }
                if (Result == null && !ResultHasErrors)
                {
                    return true;
                }
                // Result is non-null here, because a null Result has no errors and returned true
                // above.
                KTGAMCSalaryResultType salaryResultType = this.Result;
                if (salaryResultType.ItemElementName == ItemChoiceType7.PendingProcessingByThirdParty || salaryResultType.ItemElementName == ItemChoiceType7.Processing)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ResultFinished
        {
            get
            {
                if (Result != null && Result.ItemElementName == ItemChoiceType7.Success)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// An error outranks everything. After it come a Success or NotSupported result, then a
        /// pending completion or processing status, then an outstanding result or a status needing
        /// no completion. Example: Status Processing, Completion needed and not expired, and Result
        /// null make CompletionStatus Pending, so this returns Status.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if (Status?.Progress == ItemChoiceType2.Error || Status?.Progress == ItemChoiceType2.Ignored || (CompletionStatus == CompletionInfo.Status.Expired || ResultHasErrors))
                {
                    return Progress.Error;
                }
                if (ResultFinished || Result?.ItemElementName == ItemChoiceType7.NotSupported)
                {
                    return Progress.Result;
                }
                if (CompletionStatus == CompletionInfo.Status.Pending || Status?.Progress == ItemChoiceType2.Processing)
                {
                    return Progress.Status;
                }
                if (ResultPending || Status != null && CompletionStatus == CompletionInfo.Status.NotNeededd)
                {
                    return Progress.Completion;
                }
                return Progress.None;
            }
        }

        public bool ResultHasErrors
        {
            get
            {
                if (Result == null)
                {
                    return false;
                }
                if (Result.ItemElementName == ItemChoiceType7.Error)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Insurer name and insurance ID on two lines. CustomerIdentification must be set whenever
        /// Details or ResultText is enumerated, since this reads it directly.
        /// </summary>
        private string Id => CustomerIdentification.InsuranceCompanyName + "\n" + CustomerIdentification.InsuranceID;

        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                foreach (var info in Result.Info ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", this.Id }, { "message", NotificationPrinter.InfoToString(info) } };
                }
                foreach (var warning in Result.Warning ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>() { { "icon", "warning" }, { "institutionId", this.Id }, { "message", NotificationPrinter.WarningToString(warning) } };
                }
                if (Result.ItemElementName == ItemChoiceType7.Success)
                {
                    // One builder is reused for all categories. Its text is copied into the row
                    // before the yield and cleared after resuming, so categories do not pile up.
                    var builder = new StringBuilder();
                    var success = Result.Item as KTGAMCSuccessType;
                    // A null category-totals list is treated as empty and yields no category rows.
                    foreach (var ktgByCategory in success.KTGAMCQuittanceWithoutCompletion.KTGAMCCategoryTotals ?? Enumerable.Empty<GenericCategoryTotalType>())
                    {
                        builder.AppendLine(Strings.txtCode + ": " + ktgByCategory.CategoryCode + "\n");
                        builder.AppendLine(string.Format("{0}: CHF {1}", MessageTexts.TotalSalaryFemale, ktgByCategory.FemaleTotal));
                        // The extra newline in this format leaves a blank line before the overall
                        // total.
                        builder.AppendLine(string.Format("{0}: CHF {1}\n", MessageTexts.TotalSalaryMale, ktgByCategory.MaleTotal));
                        // The overall total is the sum of the two; for example, FemaleTotal 1200
                        // and MaleTotal 800 give CHF 2000.
                        builder.AppendLine(string.Format("{0}: CHF {1}", MessageTexts.TotalOverall, ktgByCategory.FemaleTotal + ktgByCategory.MaleTotal));
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", builder.ToString() } };
                        builder.Clear();
                    }
                }
            }
        }
    }
}
