/*
 * Tracks one institution's salary-declaration job and turns its state into rows for display. Three
 * inputs drive everything: the job Status, the optional Completion window, and the parsed Result,
 * whose ItemElementName says which choice arrived. CompletionStatus, ResultHasErrors and
 * ResultFinished are derived from those inputs, and ResultPending and Progress build on them.
 * Details and ResultText render the same state as dictionaries with "icon", "institutionId" and
 * "message" keys, where institutionId is Name. Nothing is cached, so every read recomputes from
 * the current property values.
 */
using ELMStart.Model.Messages.Institutions;
using ELMStart.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ELMStart.Model.Messages.Institutions
{
    public class AhvEaInstitution : IInstitution
    {
        public JobStatus Status { get; set; }
        public CompletionInfo Completion{ get; set; }
        /// <summary>
        /// Order matters here. A Result of AHVAVSProcessing or AHVAVSSalary is checked before
        /// expiry, so once either arrives the completion counts as Ok even if ExpiryDate has
        /// passed. With no Completion, or when none is needed, the answer is NotNeededd whatever
        /// the Result holds. Otherwise IsExpired decides between Expired and Pending.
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
        /// <summary>
        /// The parsed result document: ItemElementName names the choice, and the casts below read
        /// Item as the type matching that choice.
        /// </summary>
        public AHVAVSSalaryResultType Result { get; set; }
        public string Name { get; set; }
        public string InstitutionID { get; set; }
        /// <summary>
        /// Lazily yields up to three rows in a fixed order: the job status row, one completion row
        /// chosen by CompletionStatus, then one result row if Result is set. A null Status falls
        /// back to the "info" icon and a request-status prompt.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                yield return new Dictionary<string, string> { { "icon", Status?.Icon() ?? "info" }, { "institutionId", Name }, { "message", Status?.ToString() ?? MessageTexts.RequestStatus + "!" } };

                switch (CompletionStatus)
                {
                    case CompletionInfo.Status.Expired:
                        yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Name }, { "message", Completion?.ToString() ?? string.Empty} };
                        break;
                    case CompletionInfo.Status.NotNeededd:
                        yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Name }, { "message", CompletionInfo.NoCompletion} };
                        break;
                    case CompletionInfo.Status.Ok:
                        yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Name }, { "message", CompletionInfo.CompletionOk } };
                        break;
                    case CompletionInfo.Status.Pending:
                        yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Name }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                }

                if (Result != null)
                {
                    switch (Result.ItemElementName)
                    {
                        case ItemChoiceType4.LookupResult:
                            yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Name }, { "message", Strings.txtNoCompletion } };
                            break;
                        case ItemChoiceType4.ErrorResponse:
                            // The Item is read as the type matching the ErrorResponse case, and
                            // its EndUserInformation is appended to the generic data-error text.
                            var er = Result.Item as ErrorResponseType;
                            yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Name }, { "message", MessageTexts.ErrorInData + " " + er.EndUserInformation } };
                            break;
                        case ItemChoiceType4.NotSupported:
                            yield return new Dictionary<string, string> { { "icon", "error" }, { "institutionId", Name }, { "message", MessageTexts.ErrorNotSupported } };
                            break;
                        case ItemChoiceType4.AHVAVSProcessing:
                            var proc = Result.Item as AHVAVSProcessingType;
                            // The expected availability date uses the custom format dd.MM.yyyy,
                            // whose dots are literal, so the layout does not change with culture.
                            yield return new Dictionary<string, string> { { "icon", "wait" }, { "institutionId", Name }, { "message", MessageTexts.Processing + ": " + proc.ExpectedAvailability.ToString("dd.MM.yyyy") } };
                            break;
                        case ItemChoiceType4.AHVAVSSalary:
                            yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Name }, { "message", MessageTexts.ResultSuccess?? ""} };
                            break;
                    }


                }

            }

        }

        public AHVAVSCustomerIdentificationConsumerType CustomerIdentification { get; set; }

        public string ResultFilename { get; set; }

        /// <summary>
        /// True only while a finished job still has a result to fetch. The job must report Finished
        /// and the completion must not be expired. Then a missing Result, or a LookupResult or
        /// AHVAVSProcessing answer, means keep checking; a salary, error or not-supported result
        /// ends the wait.
        /// </summary>
        public bool ResultPending
        {
            get
            {
                if (Status?.Progress != ItemChoiceType2.Finished || CompletionStatus == CompletionInfo.Status.Expired) { return false; } //Job finished with start or error, or not started, or the user quit watiing for completion

                // ResultHasErrors is always false when Result is null, so this returns true
                // whenever no result has arrived, and the dereference below only runs with a
                // Result present.
                if (Result == null && !ResultHasErrors) { return true; } //normal case: no status or data in tresultxml received yet => check

                ItemChoiceType4 choice = Result.ItemElementName;
                if (choice == ItemChoiceType4.LookupResult || choice == ItemChoiceType4.AHVAVSProcessing) // waiting processsing
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only a salary result counts as finished; error and not-supported answers do not.
        /// </summary>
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
        
        /// <summary>
        /// Checks run in priority order and the first match wins: error conditions, then a final
        /// result, then waiting on status or completion, then waiting for the result. Example:
        /// Status Finished, no Completion and Result null give no error, no final result,
        /// CompletionStatus NotNeededd and no InProgress. ResultPending is then true, so the answer
        /// is Completion. A NotSupported result reports Result rather than Error because it is
        /// tested here and not in ResultHasErrors.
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
                // Reached only when nothing is pending on status or completion; a known Status
                // with no completion needed also lands on Completion.
                if (ResultPending || (Status != null && CompletionStatus == CompletionInfo.Status.NotNeededd)) { return Progress.Completion; }

                return Progress.None;
            }
        }
        /// <summary>
        /// Only the ErrorResponse choice counts; NotSupported is handled separately by Progress.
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
        /// Yields detail rows that follow the summary from Details. First come every info
        /// notification, then every warning, each formatted by NotificationPrinter. For a salary
        /// result only, rows built from the success items follow in their list order. A null Info
        /// or Warning list yields nothing.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                foreach (var info in Result.Info ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string> { { "icon", "info" }, { "institutionId", Name }, { "message", NotificationPrinter.InfoToString(info) } };
                }
                foreach (var warning in Result.Warning ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string> { { "icon", "warning" }, { "institutionId", Name }, { "message", NotificationPrinter.WarningToString(warning) } };
                }

                if (Result.ItemElementName == ItemChoiceType4.AHVAVSSalary)
                {
                    var success = Result.Item as AHVAVSSuccessType;
                    // Items is a mixed list matched by exact runtime type, so an item of a
                    // subclass or of an unlisted type produces no row.
                    foreach (var item in success.Items ?? Enumerable.Empty<object>())
                    {  
                        if (item.GetType() == typeof(DateTime))
                        {
                            yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Name }, { "message", MessageTexts.ChangesUpTo + ": " + ((DateTime)item).ToString("dd.MM.yyyy") } };
                        }
                        if(item.GetType() == typeof(AHVAVSPersonsType))
                        {
                            // Each person becomes its own row, with extra keys personNr, firstName
                            // and lastName; its icon and message depend on the person's Process
                            // value.
                            var persons = item as AHVAVSPersonsType;
                            foreach(var person in persons.Person??Enumerable.Empty<AHVAVSPersonType>())
                            {
                                 yield return new Dictionary<string, string> { { "icon", PersonIcon(person) },
                                { "institutionId", Name }, { "personNr", person.EmployeeNumber }, { "firstName", person.Firstname }, { "lastName", person.Lastname }, { "message", PersonMessage(person) } };

                            }
                        }
                        if(item.GetType() == typeof(AHVAVSSummaryType))
                        {
                            // The count comes from NumberOfPersonTags as reported in the result,
                            // not from counting the person rows above.
                            yield return new Dictionary<string, string> { { "icon", "ok" }, { "institutionId", Name }, { "message", $"{MessageTexts.NumberOfPersons}: {((AHVAVSSummaryType)item).NumberOfPersonTags}" } };
                        }


                    }
                    
                }

            }
        }

        /// <summary>
        /// Maps Process to a row icon: Faulty gives error, Partial gives warning, Done gives ok,
        /// and any other value gives wait.
        /// </summary>
        private string PersonIcon(AHVAVSPersonType person)
        {
            switch (person.Process)
            {
                case ProcessType.Faulty:
                    return "error";
                case ProcessType.Partial:
                    return "warning";
                case ProcessType.Done:
                    return "ok";
                default:
                    return "wait";
            }
        }

        /// <summary>
        /// Builds a multi-line text. For Faulty, Partial or Done it writes a status line, and the
        /// embedded \n adds a blank line after it; other values add no status line. Entry and
        /// withdrawal dates follow when present.
        /// </summary>
        private string PersonMessage(AHVAVSPersonType person)
        {
            var sb = new StringBuilder();
            switch(person.Process)
            {
                case ProcessType.Faulty:
                    sb.AppendLine(MessageTexts.Rejected + "!\n");                    
                    break;
                case ProcessType.Partial:                        
                    sb.AppendLine(MessageTexts.InfoManualProcessing + "\n");
                    break;
                case ProcessType.Done:
                    sb.AppendLine(MessageTexts.Accepted + "\n");
                    break;
            }
            
            // The explicit cast expects DeclarationCategory to be a DeclarationCategoryGeneralType
            // or null; a null category or a missing Entry skips the line.
            if (((DeclarationCategoryGeneralType)person.DeclarationCategory)?.Entry != null)
            {
                sb.AppendLine(Strings.txtEntry + ": " + ((DeclarationCategoryGeneralType)person.DeclarationCategory).Entry.ValidAsOf.ToString("dd.MM.yyyy"));
            }
            if (((DeclarationCategoryGeneralType)person.DeclarationCategory)?.Withdrawal != null)
            {
                sb.AppendLine(Strings.txtExit + ": " + ((DeclarationCategoryGeneralType)person.DeclarationCategory).Withdrawal.ValidAsOf.ToString("dd.MM.yyyy"));
            }
            return sb.ToString();
        }

    }

}
