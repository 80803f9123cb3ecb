/*
 * Turns one canton's job status, completion info and salary result into display rows: dictionaries
 * with "icon", "institutionId" and "message" keys, and "personNr", "lastName" and "firstName" on
 * per-person rows. CompletionStatus, ResultPending, ResultFinished, ResultHasErrors and Progress
 * are worked out again on every read from Status, Completion and Result, and nothing is cached
 * between reads. Details gives the status row, one completion row and a row for the kind of result
 * item. ResultText expands a successful result into notifications, monthly, correction and yearly
 * totals, a changes-up-to date, per-person correction rows and a summary of confirmed employees.
 * Both are lazy iterators, so the properties are read only while the rows are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELMStart.Properties;

namespace ELMStart.Model.Messages.Institutions
{
    public class QstInstitution : IInstitution
    {
        public string Name { get; set; }
        public string InstitutionID { get; set; }
        public  CantonAddressType Canton { get ; set ; }
        public JobStatus Status { get; set; }
        public CompletionInfo Completion { get; set; }

        /// <summary>
        /// When completion is needed, a processing or success result counts as Ok before expiry is
        /// checked, so an expired completion with a success result still reports Ok. Otherwise
        /// IsExpired chooses between Expired and Pending. A null Completion, or one that is not
        /// needed, gives NotNeededd. For example, a needed and expired completion with a
        /// minimal-state result gives Expired.
        /// </summary>
        public CompletionInfo.Status CompletionStatus
        {
            get
            {
                if (Completion != null && Completion.CompletionNeeded)
                {
                    if (Result != null)
                        if (Result.Item.GetType() == typeof(TaxAtSourceProcessingType)
                            || Result.Item.GetType() == typeof(TaxAtSourceResultSuccessType))
                            return CompletionInfo.Status.Ok;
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

        public TaxAtSourceSalaryResultType Result { get; set; }
        /// <summary>
        /// Each read calls Details_ again and returns a new deferred iterator, so the rows reflect
        /// the state at enumeration time.
        /// </summary>
        public IEnumerable<Dictionary<string,string>> Details { 
            get => Details_(); 
        }

        IEnumerable<Dictionary<string, string>> Details_()
        {
            // The status row always comes first; with a null Status it shows the "info" icon and
            // the RequestStatus text followed by "!".
            yield return new Dictionary<string, string>() { { "icon", Status?.Icon() ?? "info" }, { "institutionId", Name }, { "message", Status?.ToString() ?? $"{ MessageTexts.RequestStatus }!" } };
            // Each of the four completion states yields exactly one row; expired and pending show
            // the Completion text, the other two show fixed texts.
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
                case CompletionInfo.Status.Pending:
                    yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", Name }, { "message", Completion?.ToString() ?? string.Empty } };
                    break;
            }
            // Result rows are chosen by the runtime type of Result.Item: minimal state means
            // awaiting completion, an error shows its end-user information, processing shows the
            // expected date as dd.MM.yyyy, and any other type, including success, shows the
            // success text.
            if (Result != null)
            {
                var itemType = Result.Item.GetType();
                if (itemType == typeof(TaxAtSourceMinimalResultStateType))
                {
                    yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", Name }, { "message", $"{ MessageTexts.AwaitCompletion }" } };
                }
                else if (itemType == typeof(ErrorResponseType))
                {
                    ErrorResponseType error = Result.Item as ErrorResponseType;
                    yield return new Dictionary<string, string>() { { "icon", "error" }, { "institutionId", Name }, { "message", $"{ MessageTexts.ErrorInData } {error.EndUserInformation}" } };
                }
                else if (itemType == typeof(TaxAtSourceProcessingType))
                {
                    TaxAtSourceProcessingType processing = Result.Item as TaxAtSourceProcessingType;
                    yield return new Dictionary<string, string>() { { "icon", "wait" }, { "institutionId", Name }, { "message", $"{ MessageTexts.Processing }: {processing.ExpectedAvailability:dd.MM.yyyy}" } };
                }
                else
                {
                    yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", Name }, { "message", $"{ MessageTexts.ResultSuccess }" } };
                }
            }
            yield break;
        }

        /// <summary>
        /// False when Status is null, when its progress is not Success, or when the completion is
        /// expired. Otherwise true when no Result exists yet, and true for a processing or
        /// minimal-state item. An error or success item gives false.
        /// </summary>
        public bool ResultPending { get => Status?.Progress != ItemChoiceType2.Success || CompletionStatus == CompletionInfo.Status.Expired ? false : Result == null && !ResultHasErrors ? true : Result.Item.GetType() == typeof(TaxAtSourceProcessingType) || Result.Item.GetType() == typeof(TaxAtSourceMinimalResultStateType); }

        /// <summary>
        /// Only a success item counts as finished; processing, minimal-state and error items do
        /// not.
        /// </summary>
        public bool ResultFinished { get => Result != null && Result.Item.GetType() == typeof(TaxAtSourceResultSuccessType); }

        /// <summary>
        /// The checks run in order of precedence, so error conditions win over everything else.
        /// </summary>
        public Progress Progress { get {
                // An error or rejection status, an expired completion or an error response each
                // give Error, even if other checks would also match.
                if (Status?.Progress == ItemChoiceType2.Error || Status?.Progress == ItemChoiceType2.Rejection || CompletionStatus == CompletionInfo.Status.Expired || ResultHasErrors)
                    return Messages.Progress.Error;
                // A success item reaches this line only when the completion is not expired, which
                // CompletionStatus ensures by returning Ok for success items.
                if (ResultFinished)
                    return Messages.Progress.Result; 
                // A pending completion or an AwaitingCompletion status gives Status, ahead of any
                // pending result.
                if (CompletionStatus == CompletionInfo.Status.Pending || Status?.Progress == ItemChoiceType2.AwaitingCompletion)
                    return Messages.Progress.Status;
                // Example: with Status progress Success, no Completion and a null Result,
                // ResultPending is true and the value is Completion.
                if (ResultPending || (Status != null && CompletionStatus == CompletionInfo.Status.NotNeededd))
                    return Messages.Progress.Completion;
                return Messages.Progress.None;
             } }

        public DateTime QstMonth { get; internal set; }

        /// <summary>
        /// True only when a Result exists and its item is an ErrorResponseType.
        /// </summary>
        public bool ResultHasErrors { get => Result != null && Result.Item.GetType() == typeof(ErrorResponseType); }

        public TaxAtSourceCustomerIdentificationConsumerType CustomerIdentification { get; internal set; }
        /// <summary>
        /// Rows here are labelled with txtKSTV and the Canton rather than Name. A null Result
        /// yields no rows.
        /// </summary>
        public IEnumerable<Dictionary<string, string>> ResultText()
        {
            if (Result != null)
            {
                // Info notifications come first and warnings after them; missing lists count as
                // empty.
                foreach (var info in Result?.Info ?? Enumerable.Empty<NotificationType1>())
                    yield return new Dictionary<string, string>() { { "icon", "info" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", NotificationPrinter.InfoToString(info) } };
                foreach (var warning in Result?.Warning ?? Enumerable.Empty<NotificationType1>())
                    yield return new Dictionary<string, string>() { { "icon", "warning" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", NotificationPrinter.WarningToString(warning) } };
                // Only success items are expanded. Each entry in success.Items is checked against
                // three runtime types on its own, and an entry of any other type adds no row.
                if (Result.Item.GetType() == typeof(TaxAtSourceResultSuccessType))
                {
                    TaxAtSourceResultSuccessType success = Result.Item as TaxAtSourceResultSuccessType;
                    foreach (var item in success.Items ?? Enumerable.Empty<Object>())
                    {
                        var itemType = item.GetType();
                        if (itemType == typeof(TaxAtSourceTotalsConsumerType))
                        {
                            TaxAtSourceTotalsConsumerType totals = item as TaxAtSourceTotalsConsumerType;
                            StringBuilder builder = new StringBuilder();
                            // DateTime.Parse reads the month with the current thread culture and
                            // throws FormatException if the text cannot be parsed. The month is
                            // then shown in the app culture as "MMM yyyy".
                            DateTime date = DateTime.Parse(totals.TotalMonth.CurrentMonth);
                            // The extra "\n" inside AppendLine leaves a blank line between the
                            // heading and the amounts.
                            builder.AppendLine($"{MessageTexts.QstCurrentMonth}: {date.ToString("MMM yyyy", Program.ELMMain.AppCulture)}\n");
                            builder.AppendLine($"{MessageTexts.QstTotalsSalary}: CHF {totals.TotalMonth.TotalTaxableEarning.ToString(Program.ELMMain.AppCulture)}");
                            builder.AppendLine($"{MessageTexts.QstTotalsTaxamount}: CHF {totals.TotalMonth.TotalTaxAtSource.ToString(Program.ELMMain.AppCulture)}");
                            builder.AppendLine($"{MessageTexts.QstTotalsCommission}: CHF {totals.TotalMonth.TotalCommission.ToString(Program.ELMMain.AppCulture)}");
                            builder.AppendLine();
                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", builder.ToString() } };
                            // One row is yielded for each correction month, after the
                            // current-month row. The builder is reused: each row's text is copied
                            // with ToString before Clear, so rows already yielded keep their text.
                            foreach (var corr in totals.CorrectionMonth ?? Enumerable.Empty<TaxAtSourceTotalsCorrectionMonthType>())
                            {
                                builder.Clear();
                                DateTime correctionMonth = DateTime.Parse(corr.Month);
                                builder.AppendLine($"{MessageTexts.QstCorrection} {correctionMonth.ToString("MMM yyyy", Program.ELMMain.AppCulture)}\n");
                                builder.AppendLine($"{MessageTexts.QstTotalsSalary}: CHF {corr.TotalTaxableEarning.ToString(Program.ELMMain.AppCulture)}");
                                builder.AppendLine($"{MessageTexts.QstTotalsTaxamount}: CHF {corr.TotalTaxAtSource.ToString(Program.ELMMain.AppCulture)}");
                                builder.AppendLine($"{MessageTexts.QstTotalsCommission}: CHF {corr.TotalCommission.ToString(Program.ELMMain.AppCulture)}\n");
                                yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", builder.ToString() } };
                            }

                            builder.Clear();
                            // The year period bounds use the fixed "dd.MM.yyyy" pattern rather
                            // than the app culture's month names.
                            builder.Append($"{MessageTexts.QstPeriodFrom} {totals.TotalYear.Period.from.ToString("dd.MM.yyyy")} ");
                            builder.AppendLine($"{MessageTexts.QstPeriodUntil} {totals.TotalYear.Period.until.ToString("dd.MM.yyyy")}\n");
                            builder.AppendLine($"{MessageTexts.QstTotalsSalary}: CHF {totals.TotalYear.TotalTaxableEarning.ToString(Program.ELMMain.AppCulture)}");
                            builder.AppendLine($"{MessageTexts.QstTotalsTaxamount}: CHF {totals.TotalYear.TotalTaxAtSource.ToString(Program.ELMMain.AppCulture)}");
                            builder.AppendLine($"{MessageTexts.QstTotalsCommission}: CHF {totals.TotalYear.TotalCommission.ToString(Program.ELMMain.AppCulture)}\n");
                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", builder.ToString() } };
                        }
                        // The changes-up-to date comes in as a boxed DateTime and is matched by
                        // its exact runtime type.
                        if (itemType == typeof(DateTime))
                        {
                            DateTime changesUpTo = (DateTime)item;
                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", $"{MessageTexts.ChangesUpTo} {changesUpTo.ToString("dd.MM.yyyy")}" } };
                        }
                        if (itemType == typeof(TaxAtSourcePersonsType))
                        {
                            TaxAtSourcePersonsType persons = item as TaxAtSourcePersonsType;
                            List<string> confirmedEmployees = new List<string>();

                            foreach (TaxAtSourcePersonType person in persons.Person ?? Enumerable.Empty<TaxAtSourcePersonType>())
                            {
                                // Only the first salary of each person is read, and First throws
                                // InvalidOperationException when the list is empty.
                                TaxAtSourceSalaryConsumerType salary = person.TaxAtSourceSalaries.First();
                                // Confirmed persons get no row of their own and are collected for
                                // the closing summary. Corrections are listed only for persons
                                // whose salary is not confirmed.
                                if (salary.CurrentConfirmed != null)
                                {
                                    confirmedEmployees.Add(person.EmployeeNumber);
                                }
                                else
                                {
                                    foreach (CorrectionResultType corr in salary.Correction ?? Enumerable.Empty<CorrectionResultType>())
                                    {
                                        if (corr.Item.GetType() == typeof(ReversalResultType))
                                        {
                                            ReversalResultType reverse = corr.Item as ReversalResultType;
                                            StringBuilder builder = new StringBuilder();
                                            DateTime date = DateTime.Parse(reverse.Month);
                                            builder.AppendLine($"{MessageTexts.QstCorrection} {date.ToString("MMM yyyy", Program.ELMMain.AppCulture)}\n");
                                            foreach (NotificationType comment in reverse.Comment ?? Enumerable.Empty<NotificationType>())
                                            {
                                                // Each comment description is split on '\n' and
                                                // every line is trimmed, which also drops a trailing
                                                // '\r'. Lines that are blank after trimming are left
                                                // out.
                                                var lines = comment.Description.Split('\n');
                                                builder.AppendLine($"{Strings.txtCode}: {comment.DescriptionCode}");
                                                foreach( string line in lines)
                                                    if(line.Trim() != string.Empty)
                                                        builder.AppendLine(line.Trim());
                                                builder.AppendLine();
                                            }

                                            // The old and new taxable earning and tax amounts are
                                            // written with plain interpolation, without the app
                                            // culture used for the totals.
                                            builder.AppendLine($"{Strings.txtOld}:");
                                            builder.AppendLine($"{MessageTexts.QstSalary}: {reverse.Old.TaxableEarning}");
                                            builder.AppendLine($"{MessageTexts.QstAmount}: {reverse.Old.TaxAtSource}\n");
                                            builder.AppendLine($"{Strings.txtNew}:");
                                            builder.AppendLine($"{MessageTexts.QstSalary}: {reverse.New.TaxableEarning}");
                                            builder.AppendLine($"{MessageTexts.QstAmount}: {reverse.New.TaxAtSource}\n");
                                            builder.AppendLine($"{MessageTexts.ResultSuccess}.");

                                            // Person rows add the employee number and names, so a
                                            // caller can show them beside the message.
                                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "personNr", person.EmployeeNumber },
                                                { "lastName", person.Lastname }, { "firstName", person.Firstname }, 
                                                { "message", builder.ToString() } };
                                        }
                                        else if (corr.Item.GetType() == typeof(AwaitCorrectionFromCompanyType))
                                        {
                                            AwaitCorrectionFromCompanyType awaitCorrect = corr.Item as AwaitCorrectionFromCompanyType;
                                            StringBuilder builder = new StringBuilder();
                                            DateTime date = DateTime.Parse(awaitCorrect.ValidAsOf);
                                            builder.AppendLine($"{MessageTexts.QstAwaitCorrection}: {date.ToString("MMM yyyy", Program.ELMMain.AppCulture)}\n");

                                            // The category choice decides the line. A predefined
                                            // category maps three enum values to fixed texts, and
                                            // any other predefined value adds no line. A special
                                            // category or a category code is written as a string.
                                            switch(awaitCorrect.TaxAtSourceCategory.ItemElementName)
                                            {
                                                case ItemChoiceType1.typType:
                                                    CategoryPredefinedType pred = (CategoryPredefinedType)awaitCorrect.TaxAtSourceCategory.Item;
                                                    switch (pred)
                                                    {
                                                        case CategoryPredefinedType.SpecialagreementFR:
                                                            builder.AppendLine($"{MessageTexts.QstCorrectionSpecialagreementFR}");
                                                            break;
                                                        case CategoryPredefinedType.Directors:
                                                            builder.AppendLine($"{MessageTexts.QstCorrectionDirectors}");
                                                            break;
                                                        case CategoryPredefinedType.MonetaryValues:
                                                            builder.AppendLine($"{MessageTexts.QstCorrectionMonetaryValues}");
                                                            break;
                                                    }
                                                    break;
                                                case ItemChoiceType1.SpecialCategory:
                                                    string specialCode = awaitCorrect.TaxAtSourceCategory.Item as string;
                                                    builder.AppendLine($"{MessageTexts.QstCorrectionSpecialCode}: {specialCode}");
                                                    break;
                                                case ItemChoiceType1.Category:
                                                    string category = awaitCorrect.TaxAtSourceCategory.Item as string;
                                                    builder.AppendLine($"{MessageTexts.QstNewCode}: {category}");
                                                    break;
                                            }

                                            foreach (NotificationType comment in awaitCorrect.Comment ?? Enumerable.Empty<NotificationType>())
                                            {
                                                // Each comment is written on one line as
                                                // "QualityLevel: description (code:
                                                // DescriptionCode)".
                                                builder.Append($"{comment.QualityLevel}: ");
                                                builder.AppendLine(comment.Description + " (" + Strings.txtCode + ": " + comment.DescriptionCode + ")");
                                            }
                                            yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "personNr", person.EmployeeNumber },
                                                { "lastName", person.Lastname }, { "firstName", person.Firstname },
                                                { "message", builder.ToString() } };
                                        }
                                        else
                                        {
                                            // Any other correction item type yields no row, and
                                            // the loop goes on with the next correction.
                                            System.Diagnostics.Debugger.Break();
                                        }
                                    }
                                }

                            }

                            // The summary of all confirmed employees follows the persons.
                            if (confirmedEmployees.Count() > 0)
                            {
                                // One row gives the count and the comma-joined employee numbers;
                                // for example, confirmed numbers 101, 102 and 107 give a count of
                                // 3 and "101, 102, 107".
                                StringBuilder sbConfirmed = new StringBuilder();
                                sbConfirmed.AppendLine($"{MessageTexts.NumberOfPersons}: {confirmedEmployees.Count()}");
                                sbConfirmed.AppendLine($"{Strings.txtEmployeeNo}: {string.Join(", ", confirmedEmployees)}");
                                yield return new Dictionary<string, string>() { { "icon", "ok" }, { "institutionId", $"{Strings.txtKSTV} {Canton.ToString()}" }, { "message", sbConfirmed.ToString() } };
                            }
                        }
                    }

                }
            }

            yield break;
        }
    }
}
