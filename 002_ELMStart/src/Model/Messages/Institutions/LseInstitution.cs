/*
 * Turns the state of one statistics salary report into display rows keyed icon, institutionId and
 * message. Every row is labelled with the fixed Strings.txtBFS text rather than a
 * customer-specific Id. Unlike FakInstitution and KtgInstitution, it tells result kinds apart by
 * the exact runtime type of Result.Item, so Result.Item must be non-null whenever Result is set.
 * Status, Completion and Result feed the derived flags, which Progress ranks into one stage.
 * Details and ResultText build the rows from the same inputs.
 */
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Plugin.Report.StatisticReport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELMStart.Model.Messages.Institutions
{
    public class LseInstitution : IInstitution
    {
        public string Name { get; set; }

        public string InstitutionID { get; set; }

        public IEnumerable<Dictionary<string, string>> Details
        {
            get
            {
                // The ?? operator binds looser than +, so the exclamation mark goes only on the
                // fallback request-status text, never on a Status text.
                yield return new Dictionary<string, string> { { "icon", (Status?.Icon() ?? "info") }, { "institutionId", Strings.txtBFS }, { "message", Status?.ToString() ?? MessageTexts.RequestStatus + "!" } };
                switch (CompletionStatus)
                {
                    case CompletionInfo.Status.Expired:
                        yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", Strings.txtBFS }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                    case CompletionInfo.Status.NotNeededd:
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Strings.txtBFS }, { "message", CompletionInfo.NoCompletion } };
                        break;
                    case CompletionInfo.Status.Ok:
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Strings.txtBFS }, { "message", CompletionInfo.CompletionOk } };
                        break;
                    case CompletionInfo.Status.Pending:
                        yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", Strings.txtBFS }, { "message", Completion?.ToString() ?? string.Empty } };
                        break;
                }
                if (Result != null)
                {
                    // Types are compared with ==, so a subclass of one of these types does not
                    // match. An item whose exact type is ResultStateBaseType shows the
                    // await-completion text.
                    var type = Result.Item.GetType();
                    if (type == typeof(ResultStateBaseType))
                    {
                        yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", Strings.txtBFS }, { "message", MessageTexts.AwaitCompletion } };
                    }
                    else if (type == typeof(ErrorResponseType))
                    {
                        var error = Result.Item as ErrorResponseType;
                        yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", Strings.txtBFS }, { "message", MessageTexts.ErrorInData + " " + error.EndUserInformation } };
                    }
                    else if (type == typeof(StatisticProcessingType))
                    {
                        var processing = Result.Item as StatisticProcessingType;
                        // Here the date follows a colon and a space, in dd.MM.yyyy form.
                        yield return new Dictionary<string, string>() { { "icon", "wait" }, { "institutionId", Strings.txtBFS }, { "message", MessageTexts.Processing + ": " + processing.ExpectedAvailability.ToString("dd.MM.yyyy") } };
                    }
                    else
                    {
                        // Any item type not matched above, including StatisticSuccessType, shows
                        // the success row.
                        yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Strings.txtBFS }, { "message", MessageTexts.ResultSuccess ?? "" } };
                    }
                }
            }
        }

        public JobStatus Status { get; set; }

        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// Processing and success item types count as Ok before expiry is checked, so a passed
        /// deadline no longer matters once either has arrived.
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
                    Type type = Result.Item.GetType();
                    if (type == typeof(StatisticProcessingType) || type == typeof(StatisticSuccessType))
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

        public StatisticSalaryResultType Result { get; set; }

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
                // above. Processing items and bare result-state items count as still pending.
                var type = Result.Item.GetType();
                if (type == typeof(StatisticProcessingType) || type == typeof(ResultStateBaseType))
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
                if (Result != null && Result.Item.GetType() == typeof(StatisticSuccessType))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This ranking has no separate check for a Processing job status. Example: Status
        /// Processing, Completion null and Result null skip the first three checks. The result is
        /// Completion, because Status is set and CompletionStatus is NotNeededd.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if (Status?.Progress == ItemChoiceType2.Error || Status?.Progress == ItemChoiceType2.Ignored || (CompletionStatus == CompletionInfo.Status.Expired || ResultHasErrors))
                {
                    return Progress.Error;
                }
                if (ResultFinished)
                {
                    return Progress.Result;
                }
                if (CompletionStatus == CompletionInfo.Status.Pending)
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

        /// <summary>
        /// An error means the item's exact type is ErrorResponseType; a null Result counts as no
        /// error.
        /// </summary>
        public bool ResultHasErrors
        {
            get
            {
                if (Result == null)
                {
                    return false;
                }
                if (Result.Item.GetType() == typeof(ErrorResponseType))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Yields info and warning rows, with null lists counted as empty, then one success row
        /// when the item is exactly StatisticSuccessType. No totals are listed for this report.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                foreach (var info in Result.Info ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", Strings.txtBFS }, { "message", NotificationPrinter.InfoToString(info) } };
                }
                foreach (var warning in Result.Warning ?? Enumerable.Empty<NotificationType1>())
                {
                    yield return new Dictionary<string, string>() { { "icon", "warning" }, { "institutionId", Strings.txtBFS }, { "message", NotificationPrinter.WarningToString(warning) } };
                }
                if (Result.Item.GetType() == typeof(StatisticSuccessType))
                {
                    yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Strings.txtBFS }, { "message", MessageTexts.ResultSuccess } };
                }
            }
        }
    }
}
