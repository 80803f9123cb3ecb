/*
 * Represents a tax institution's job status, completion info and quittance result as display rows
 * in the same dictionary shape as the canton version, but with simpler rules. CompletionStatus
 * depends on Completion alone, and ResultPending and ResultFinished depend only on whether Result
 * is set. Progress uses the same order of checks without the expiry or error-response cases.
 * Details yields a status row and one completion row, and ResultText yields two count rows.
 */
using System;
using System.Collections.Generic;
using ELMStart.Properties;

namespace ELMStart.Model.Messages.Institutions
{
    public class TaxInstitution : IInstitution
    {
        public string Name { get; set; }
        public string InstitutionID { get; set; }
        public IEnumerable<Dictionary<string, string>> Details { get => Details_(); }

        IEnumerable<Dictionary<string, string>> Details_()
        {
            yield return new Dictionary<string, string>() { { "icon", Status?.Icon() ?? "info" }, { "institutionId", Name }, { "message", Status?.ToString() ?? $"{ MessageTexts.RequestStatus }!" } };
            // The default branch covers Pending and shows an "ok" icon with the Completion text.
            switch (CompletionStatus)
            {
                case CompletionInfo.Status.Expired:
                    yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", Name }, { "message", Completion?.ToString() ?? string.Empty } };
                    break;
                case CompletionInfo.Status.NotNeededd:
                    yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", CompletionInfo.NoCompletion } };
                    break;
                case CompletionInfo.Status.Ok:
                    yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", CompletionInfo.CompletionOk } };
                    break;
                default:
                    yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", Completion?.ToString() ?? string.Empty } };
                    break;
            }
            yield break;
        }
        public JobStatus Status { get; set; }
        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// The result is not consulted here, so an expired completion stays Expired even when a
        /// quittance exists.
        /// </summary>
        public CompletionInfo.Status CompletionStatus
        {
            get
            {
                if (Completion != null && Completion.CompletionNeeded)
                {
                    if (Completion.IsExpired())
                    {
                        return CompletionInfo.Status.Expired;
                    }
                    else
                    {
                        return CompletionInfo.Status.Pending;
                    }
                }
                else
                    return CompletionInfo.Status.NotNeededd;
            }
        }

        /// <summary>
        /// ResultPending and ResultFinished are exact opposites, both decided by whether Result is
        /// null.
        /// </summary>
        public bool ResultPending { get => Result == null; }

        public bool ResultFinished { get => Result != null; }

        /// <summary>
        /// An expired completion does not give Error here. For example, a pending completion with
        /// no Result gives Status, because that check comes before ResultPending.
        /// </summary>
        public Progress Progress
        {
            get
            {
                if (Status?.Progress == ItemChoiceType2.Error 
                    || Status?.Progress == ItemChoiceType2.Rejection)
                    return Messages.Progress.Error;
                if (ResultFinished)
                    return Messages.Progress.Result;
                if (CompletionStatus == CompletionInfo.Status.Pending
                    || Status?.Progress == ItemChoiceType2.AwaitingCompletion)
                    return Messages.Progress.Status;
                if (ResultPending)
                    return Messages.Progress.Completion;
                return Messages.Progress.None;
            }
        }

        public TaxQuittanceType Result { get; internal set; }

        /// <summary>
        /// Yields the two quittance counts, wage statements first and annuities second, or nothing
        /// when Result is null.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", $"{MessageTexts.TaxNoOfWageStatements}: {Result.NumberOfTaxSalaryTags}" } };
                yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", $"{MessageTexts.TaxNoOfAnnuities}: {Result.NumberOfTaxAnnuityTags}" } };
            }
            else
                yield break;
        }
    }
}
