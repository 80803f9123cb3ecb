/*
 * Turns the state of one salary report sent to an institution into display rows, each a dictionary
 * with the keys icon, institutionId and message. Three settable inputs drive everything: Status
 * (the job status response), Completion (whether a completion step is needed and whether it has
 * expired) and Result (the salary result, whose ItemElementName says which kind of Item it
 * carries). CompletionStatus, ResultPending, ResultFinished and ResultHasErrors derive flags from
 * those inputs, and Progress ranks them into one stage. Details yields a status row, a completion
 * row and, when a result exists, one result row. ResultText yields the result's notifications and
 * per-canton totals.
 */
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Plugin.Report.Fak;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class FakInstitution : IInstitution
    {
        public string Name { get; set; }

        public string InstitutionID { get; set; }

        /// <summary>
        /// Built lazily on every enumeration, so the rows reflect Status, Completion and Result as
        /// they are when read, not when the property was first accessed.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                // The first row is yielded unconditionally. With no Status it gets the info icon,
                // and every row carries the same Id text built from the branch and customer
                // numbers.
                var detail = new Dictionary<string, string> { { "icon", (Status?.Icon() ?? "info") }, { "institutionId", this.Id } };
                // Status.ToString returns null for an Error or Success progress whose detail
                // object is unset, so the text falls back to the request-status text and then to
                // an empty string.
                detail["message"] = Status?.ToString() ?? MessageTexts.RequestStatus ?? "";
                yield return detail;
                // One completion row is added for each of the four handled completion states; a
                // state outside these four adds nothing.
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
                // A missing Result adds no result row, and a Result whose ItemElementName is not
                // one of the five cases below also adds none.
                if (Result != null)
                {
                    switch (Result.ItemElementName)
                    {
                        case ItemChoiceType8.PendingProcessingByThirdParty:
                            yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", this.Id }, { "message", MessageTexts.AwaitCompletion } };
                            break;
                        case ItemChoiceType8.Error:
                            // The Error case reads Item as ErrorResponseType and appends its
                            // end-user text after the generic data-error text.
                            var error = Result.Item as ErrorResponseType;
                            yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", this.Id }, { "message", MessageTexts.ErrorInData + " " + error.EndUserInformation } };
                            break;
                        case ItemChoiceType8.NotSupported:
                            yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", this.Id }, { "message", MessageTexts.ErrorNotSupported } };
                            break;
                        case ItemChoiceType8.Processing:
                            var processing = Result.Item as FAKCAFProcessingType;
                            // The expected availability is written as two-digit day, two-digit
                            // month and four-digit year, separated by dots.
                            yield return new Dictionary<string, string>() { { "icon", "wait" }, { "institutionId", this.Id }, { "message", MessageTexts.Processing + " " + processing.ExpectedAvailability.ToString("dd.MM.yyyy") } };
                            break;
                        case ItemChoiceType8.Success:
                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", MessageTexts.ResultSuccess } };
                            break;
                    }
                }
            }
        }

        public JobStatus Status { get; set; }

        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// Checks run in priority order. No completion needed wins. Next, a Result in Processing or
        /// Success counts as Ok even past the deadline, and expiry is checked only after that.
        /// Example: CompletionNeeded true, IsExpired true and Result Processing gives Ok; the same
        /// with Result null gives Expired.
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
                    if (Result.ItemElementName == ItemChoiceType8.Processing || Result.ItemElementName == ItemChoiceType8.Success)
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

        public string BranchNumber { get; set; }

        public string CustomerNumber { get; set; }

        public FAKCAFSalaryResultType Result { get; set; }

        public FAKCAFCustomerIdentificationConsumerType CustomerIdentification { get; set; }

        /// <summary>
        /// True while the job was accepted but a result is still outstanding. A non-Success or
        /// absent Status, or an expired completion, gives false.
        /// </summary>
        public bool ResultPending
        {
            get
            {
                if (Status?.Progress != ItemChoiceType2.Success || CompletionStatus == CompletionInfo.Status.Expired)
                {
                    return false;
                }
                // ResultHasErrors is false whenever Result is null, so this returns true for every
                // accepted job that has no result yet.
                if (Result == null && !ResultHasErrors)
                {
                    return true;
                }
                // Result is non-null here, since a null Result already returned true above.
                FAKCAFSalaryResultType salaryResultType = this.Result;
                if (salaryResultType.ItemElementName == ItemChoiceType8.PendingProcessingByThirdParty || salaryResultType.ItemElementName == ItemChoiceType8.Processing)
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
                if (Result != null && Result.ItemElementName == ItemChoiceType8.Success)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks run from most to least decisive, so an error anywhere outranks a finished result.
        /// Example: Status Success, Completion null and Result null give CompletionStatus
        /// NotNeededd and skip the first three checks. The result is Completion, because
        /// ResultPending is true.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if (Status?.Progress == ItemChoiceType2.Error || Status?.Progress == ItemChoiceType2.Ignored || (CompletionStatus == CompletionInfo.Status.Expired || ResultHasErrors))
                {
                    return Progress.Error;
                }
                // A NotSupported result is ranked with a finished result here, ahead of any
                // pending check.
                if (ResultFinished || Result?.ItemElementName == ItemChoiceType8.NotSupported)
                {
                    return Progress.Result;
                }
                if (CompletionStatus == CompletionInfo.Status.Pending || Status?.Progress == ItemChoiceType2.Processing)
                {
                    return Progress.Status;
                }
                // A completion that is not needed counts here only when a status exists.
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
                if (Result.ItemElementName == ItemChoiceType8.Error)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Two labelled lines, insurance company number then customer number, joined by a newline;
        /// used as institutionId in every row.
        /// </summary>
        private string Id => Strings.txtInsuranceCompanyNo + ": " + BranchNumber + "\n" + Strings.txtCustomerNo + ": " + CustomerNumber;

        /// <summary>
        /// Yields one row per info and one per warning notification, then one row per canton for a
        /// Success result; null notification lists count as empty.
        /// </summary>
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
                if (Result.ItemElementName == ItemChoiceType8.Success)
                {
                    var builder = new StringBuilder();
                    // Item is read as the success type; a null canton list yields no canton rows.
                    var success = Result.Item as FAKCAFSuccessType;
                    foreach (var FakSalariesInCanton in success.FAKCAFQuittanceWithoutCompletion ?? Enumerable.Empty<TotalFAKCAFPerCantonType>())
                    {
                        // The embedded newline plus AppendLine leaves a blank line between the
                        // canton header and its two totals.
                        builder.AppendLine(Strings.txtCanton + ": " + FakSalariesInCanton.Canton + "\n");
                        builder.AppendLine(string.Format("{0}: CHF {1}", MessageTexts.TotalFakSalaries, FakSalariesInCanton.TotalFAKCAFContributorySalary));
                        builder.AppendLine(string.Format("{0}: CHF {1}", MessageTexts.TotalFakFamilyIncomeSupplement, FakSalariesInCanton.TotalFAKCAFFamilyIncomeSupplement));
                        // The message string is built before the yield, so clearing the shared
                        // builder after resuming leaves rows already handed out unchanged. Without
                        // the Clear, each row would repeat the earlier cantons.
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", this.Id }, { "message", builder.ToString() } };
                        builder.Clear();
                    }
                }
            }
        }
    }
}
