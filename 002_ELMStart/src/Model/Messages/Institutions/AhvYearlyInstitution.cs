/*
 * Tracks a yearly salary-declaration job for one institution, identified by branch and customer
 * number, and turns its state into display rows. Status, Completion and Result feed
 * CompletionStatus, ResultHasErrors, ResultFinished, ResultPending and Progress, which use the
 * same rules and check order as AhvEaInstitution. Details and ResultText render rows with "icon",
 * "institutionId" and "message" keys. Here institutionId is the two-line Id label, and ResultText
 * reports only notifications and a single success row.
 */
using ELMStart.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELMStart.Model.Messages.Institutions
{
    public class AhvYearlyInstitution : IInstitution
    {
        public string Name { get; set; }
        public string InstitutionID { get; set; }
        /// <summary>
        /// Yields the job status row, one completion row picked by CompletionStatus, and one result
        /// row if Result is set, in that order. A null Status shows the info icon with a
        /// request-status prompt.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                yield return new Dictionary<string, string> { { "icon", Status?.Icon() ?? "info" }, { "institutionId", Id }, { "message", Status?.ToString() ?? MessageTexts.RequestStatus + "!" } };

                switch (CompletionStatus)
                {
                    case CompletionInfo.Status.Expired:
                        yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Id }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                    case CompletionInfo.Status.NotNeededd:
                        yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Id }, { "message", CompletionInfo.NoCompletion } };
                        break;
                    case CompletionInfo.Status.Ok:
                        yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Id }, { "message", CompletionInfo.CompletionOk } };
                        break;
                    case CompletionInfo.Status.Pending:
                        yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Id }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                }

                if (Result != null)
                {
                    switch (Result.ItemElementName)
                    {
                        case ItemChoiceType4.LookupResult:
                            yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Id }, { "message", MessageTexts.AwaitCompletion } };
                            break;
                        case ItemChoiceType4.ErrorResponse:
                            // The cast pairs with the ErrorResponse case; the response's end-user
                            // text is appended to the generic data-error message.
                            var er = Result.Item as ErrorResponseType;
                            yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Id }, { "message", MessageTexts.ErrorInData + " " + er.EndUserInformation } };
                            break;
                        case ItemChoiceType4.NotSupported:
                            yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Id }, { "message", MessageTexts.ErrorNotSupported } };
                            break;
                        case ItemChoiceType4.AHVAVSProcessing:
                            var proc = Result.Item as AHVAVSProcessingType;
                            // The expected date uses dd.MM.yyyy with literal dots, so the layout
                            // does not depend on culture.
                            yield return new Dictionary<string, string> { { "icon", "wait" }, { "institutionId", Id }, { "message", MessageTexts.Processing + " " + proc.ExpectedAvailability.ToString("dd.MM.yyyy") } };
                            break;
                        case ItemChoiceType4.AHVAVSSalary:
                            yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Id }, { "message", MessageTexts.ResultSuccess?? "" } };
                            break;
                    }


                }

            }

        }

        public JobStatus Status { get; set; }
        public CompletionInfo Completion { get; set; }
        /// <summary>
        /// A Processing or Salary result is tested before expiry, so it makes the completion Ok
        /// even after ExpiryDate. With no Completion, or none needed, the result is NotNeededd.
        /// </summary>
        public CompletionInfo.Status CompletionStatus
        {
            get
            {
                if (Completion == null || !Completion.CompletionNeeded) { return CompletionInfo.Status.NotNeededd; }
                if (Result != null)
                {
                    if (Result.ItemElementName == ItemChoiceType4.AHVAVSProcessing || Result.ItemElementName == ItemChoiceType4.AHVAVSSalary)
                    {
                        return CompletionInfo.Status.Ok;
                    }
                }
                if (Completion.IsExpired()) { return CompletionInfo.Status.Expired; }
                else { return CompletionInfo.Status.Pending; }
            }
        }
        public string BranchNumber { get; set; }
        /// <summary>
        /// Settable only inside the assembly; together with BranchNumber it forms the Id shown in
        /// every row.
        /// </summary>
        public string CustomerNumber { get; internal set; }
        public AHVAVSSalaryResultType Result { get; set; }
        public AHVAVSCustomerIdentificationConsumerType CustomerIdentification { get; set; }

        /// <summary>
        /// First match wins. Error covers failed or rejected jobs, an expired completion or an
        /// ErrorResponse. Result covers a salary or NotSupported result. Status applies while
        /// completion is pending or the job is in progress. Completion applies while the result is
        /// still awaited or a known job needs no completion. Otherwise the answer is None, for
        /// example when Status, Completion and Result are all null.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if (Status?.Progress == ItemChoiceType2.Error 
                    || Status?.Progress == ItemChoiceType2.Rejected
                    || CompletionStatus == CompletionInfo.Status.Expired
                    || ResultHasErrors)
                {
                    return Progress.Error;
                }

                
                if (ResultFinished || Result?.ItemElementName == ItemChoiceType4.NotSupported)
                {
                    return Progress.Result;
                }
                if (CompletionStatus == CompletionInfo.Status.Pending || Status?.Progress == ItemChoiceType2.InProgress)
                {
                    return Progress.Status;
                }
                if (ResultPending || (Status != null && CompletionStatus == CompletionInfo.Status.NotNeededd)) { return Progress.Completion; }

                return Progress.None;
            }
        }
        /// <summary>
        /// True only for a finished job whose completion has not expired and whose result is still
        /// missing or is a LookupResult or AHVAVSProcessing answer.
        /// </summary>
        public bool ResultPending
        {
            get
            {
                if (Status?.Progress != ItemChoiceType2.Finished || CompletionStatus == CompletionInfo.Status.Expired) { return false; } //Job finished with start or error, or not started, or the user quit watiing for completion

                // With Result null, ResultHasErrors is false, so this returns true, which keeps
                // the dereference below from ever seeing a null Result.
                if (Result == null && !ResultHasErrors) { return true; } //normal case: no status or data in tresultxml received yet => check

                ItemChoiceType4 choice = Result.ItemElementName;
                if (choice == ItemChoiceType4.LookupResult || choice == ItemChoiceType4.AHVAVSProcessing) // waiting processsing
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
                if (Result != null && Result.ItemElementName == ItemChoiceType4.AHVAVSSalary)
                {
                    return true;
                }
                return false;
            }
        }
        public string ResultFilename { get; set; }
        /// <summary>
        /// Only the ErrorResponse choice counts as an error.
        /// </summary>
        public bool ResultHasErrors
        {
            get
            {
                if (Result == null) { return false; }
                if (Result.ItemElementName == ItemChoiceType4.ErrorResponse) { return true; }
                return false;
            }
        }
        /// <summary>
        /// Two labelled lines: the insurance company number, then the customer number. A null
        /// number interpolates as empty text, leaving its label with nothing after it.
        /// </summary>
        private string Id => $"{Strings.txtInsuranceCompanyNo}: {BranchNumber}\n{Strings.txtCustomerNo}: {CustomerNumber}";

        /// <summary>
        /// Yields every info notification, then every warning, then one success row for a salary
        /// result. Null notification lists yield nothing.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                foreach (var info in Result.Info ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Id }, { "message", NotificationPrinter.InfoToString(info) } };
                }
                foreach (var warning in Result.Warning ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string> { { "icon", "warning" }, { "institutionId", Id }, { "message", NotificationPrinter.WarningToString(warning) } };
                }

                if (Result.ItemElementName == ItemChoiceType4.AHVAVSSalary)
                {
                    yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Id }, { "message", MessageTexts.ResultSuccess } };
                }

            }
        }

    }


}
