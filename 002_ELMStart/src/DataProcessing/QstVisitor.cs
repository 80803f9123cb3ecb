/*
 * Builds the per-canton tax-at-source salary elements for one reporting month and feeds the
 * Totalizer with the amounts they carry. Visit drives TaxAtSourceSalaryTags, which walks the
 * Calculator's canton list and keeps the cantons switched on in the filter. For each canton it
 * assembles the additional particulars, current month, corrections, confirmed corrections, history
 * and recapitulation, asking the Calculator for every value. Many generated types report
 * assignments through PropertyChanged, and handlers attached right after construction turn those
 * assignments into Specified flags, so a handler must be subscribed before values are set. The
 * Totalizer is shared state: recapitulation periods add year totals, each correction group adds
 * two correction entries, and each emitted canton then adds one current-month total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELMStart.Model;
using ELMStart.ELM;
using ELMStart.Helper;
using ELMStart.DataProcessing.Base;
using ELMStart.DataProcessing.Totals.Base;
using System.ComponentModel;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// Visitor over the tax-at-source salary part, where Calculator supplies every figure and
    /// Totalizer accumulates sums across all cantons visited.
    /// </summary>
    public class QstVisitor : AbstractVisitor<TaxAtSourceSalaryType, IQstCalculator, IQstTotalizer>
    {
        public QstVisitor(IQstCalculator calculator, IQstTotalizer totalizer) : base(calculator, totalizer) { }

        /// <summary>
        /// Returns one element per canton that both appears in the Calculator's list for the month
        /// and is enabled in the filter, ordered by the cantons' short codes; if no canton
        /// qualifies, the array is empty.
        /// </summary>
        public TaxAtSourceSalaryType[] TaxAtSourceSalaryTags(ELMStart.ELM.FilterData filter)
        {
            var cantons = Calculator.CantonList(filter.Qst_Month);
            // Sorts the list returned by CantonList in place, so the output order follows
            // CantonShort and not the order the Calculator produced.
            cantons.Sort((kt1, kt2) => kt1.CantonShort.CompareTo(kt2.CantonShort));

            List<TaxAtSourceSalaryType> taxSources = new List<TaxAtSourceSalaryType>();

            foreach (CantonData kt in cantons)
            {
                // FilterCanton returns false for unchecked cantons and for any canton type it has
                // no case for, so such cantons produce no element and no totals.
                if (!FilterCanton(kt, filter))
                    continue;

                // The initializer evaluates its property expressions top to bottom, so
                // CorrectionTags, CorrectionConfirmedTags and RecapitulationTag push their totals
                // into the Totalizer before the current-month total below is added for this
                // canton.
                var taxAtSourceSalary = new TaxAtSourceSalaryType
                {
                    institutionIDRef = "#Kanton" + kt.CantonShort,
                    AdditionalParticulars = AdditionalParticularsTag(filter),
                    TaxAtSourceCanton = kt.CantonType,
                    TaxAtSourceMunicipalityID = Calculator.GetMunicipalityId(kt, filter.Qst_Month),
                    CurrentMonth = filter.Qst_Month.ToString("yyyy-MM"),
                    Current = CurrentTag(kt, filter.Qst_Month),
                    Correction = CorrectionTags(kt, filter.Qst_Month),
                    CorrectionConfirmed = CorrectionConfirmedTags(kt, filter.Qst_Month),
                    History = HistoryTags(kt, filter.Qst_Month),
                    Recapitulation = RecapitulationTag(kt, filter.Qst_Month)
                };

                taxSources.Add(taxAtSourceSalary);
                // Counted once per emitted canton, whether or not the canton has a current-month
                // section.
                Totalizer.IncrementTaxAtSourceSalaryCounter();

                // Current is null when CheckConditionsForCurrent fails; the else branch still
                // records a zero total, so each emitted canton gets a current-month entry in the
                // Totalizer.
                if (taxAtSourceSalary.Current != null)
                {
                    // Commission is fetched separately because the current element carries only
                    // earnings and tax.
                    var totals = new QstSalaryTotals
                    {
                        Month = filter.Qst_Month,
                        TaxableEarnings = taxAtSourceSalary.Current.TaxableEarning,
                        TaxAtSource = taxAtSourceSalary.Current.TaxAtSource,
                        Commission = Calculator.GetComission(filter.Qst_Month, kt)
                    };
                    Totalizer.AddTotalsCurrentMonth(totals, kt);
                }
                else
                {
                    var totals = new QstSalaryTotals
                    {
                        Month = filter.Qst_Month,
                        TaxableEarnings = Tools.Cvt2DecimalForm(0),
                        TaxAtSource = Tools.Cvt2DecimalForm(0),
                        Commission = Tools.Cvt2DecimalForm(0)
                    };
                    Totalizer.AddTotalsCurrentMonth(totals, kt);
                }
            }
            return taxSources.ToArray();
        }

        /// <summary>
        /// Maps an empty result to null, so callers receive null rather than a zero-length array
        /// when no canton qualifies.
        /// </summary>
        public override TaxAtSourceSalaryType[] Visit(ELMStart.ELM.FilterData filter)
        {
            var tags = TaxAtSourceSalaryTags(filter);

            return (tags.Length) == 0 ? null : tags;
        }

        /// <summary>
        /// Collects the additional particulars; the filter is used only for the month passed to
        /// GetConcubinage.
        /// </summary>
        public AdditionalParticularsType AdditionalParticularsTag(ELMStart.ELM.FilterData filter)
        {
            var additional = new AdditionalParticularsType();

            // Attached before any assignment, so setting Denomination, Employment, OtherActivities
            // or Concubinage marks its Specified flag, which the XmlSerializer convention reads to
            // decide whether the value is written; Annuity and other property names fall through
            // the switch unchanged.
            additional.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                AdditionalParticularsType additionalType = sender as AdditionalParticularsType;
                switch (args.PropertyName)
                {
                    case "Denomination":
                        additionalType.DenominationSpecified = true;
                        break;
                    case "Employment":
                        additionalType.EmploymentSpecified = true;
                        break;
                    case "OtherActivities":
                        additionalType.OtherActivitiesSpecified = true;
                        break;
                    case "Concubinage":
                        additionalType.ConcubinageSpecified = true;
                        break;
                }
            };

            // Denomination and Employment are always assigned, so their flags are always set;
            // OtherActivities and Concubinage below are assigned only when the Calculator returns
            // a value, leaving their flags false otherwise.
            additional.Denomination = Calculator.GetDenomination();
            additional.Annuity = Calculator.GetAnnuity();
            additional.Employment = Calculator.GetEmployment();

            OtherActivitiesType? otherActivity = Calculator.GetOtherActivities();

            if (otherActivity.HasValue)
            {
                additional.OtherActivities = otherActivity.Value;
            }

            ConcubinageType? concubinage = Calculator.GetConcubinage(filter.Qst_Month);

            if (concubinage.HasValue)
            {
                additional.Concubinage = concubinage.Value;
            }

            // Null for civil statuses other than A and E, in which case MarriagePartner keeps its
            // default.
            MarriagePartnerType marriagePartner = MarriagePartnerTag();

            if (marriagePartner != null)
            {
                additional.MarriagePartner = marriagePartner;
            }

            // Always assigned, as an empty array when GetChildList returns no ids.
            additional.Children = ChildrenTag();

            return additional;
        }

        /// <summary>
        /// Builds one ChildType per id from GetChildList, in list order, fetching each field by
        /// that id.
        /// </summary>
        public ChildType[] ChildrenTag()
        {
            var id_child_list = Calculator.GetChildList();
            var childList = new List<ChildType>();

            for (int i = 0; i < id_child_list.Count; i++)
            {
                var child = new ChildType();
                // Only DateOfBirth and End have Specified flags driven here; Start is assigned
                // without one, and each flag is set only when its nullable date has a value and is
                // therefore assigned.
                child.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
                {
                    ChildType childType = sender as ChildType;
                    switch (args.PropertyName)
                    {
                        case "DateOfBirth":
                            childType.DateOfBirthSpecified = true;
                            break;
                        case "End":
                            childType.EndSpecified = true;
                            break;
                    }
                };

                child.Firstname = Calculator.GetChildFirstName(id_child_list[i]);
                child.Lastname = Calculator.GetChildLastName(id_child_list[i]);

                DateTime? dateOfBirth = Calculator.GetChildBirthdate(id_child_list[i]);

                if (dateOfBirth.HasValue)
                {
                    child.DateOfBirth = dateOfBirth.Value;
                }

                DateTime? start = Calculator.GetChildStartDate(id_child_list[i]);

                if (start.HasValue)
                {
                    child.Start = start.Value;
                }

                DateTime? end = Calculator.GetChildEndDate(id_child_list[i]);

                if (end.HasValue)
                {
                    child.End = end.Value;
                }

                childList.Add(child);
            }
            return childList.ToArray();
        }

        /// <summary>
        /// Returns a partner element only for civil status A or E; every other status yields null,
        /// which AdditionalParticularsTag leaves unset.
        /// </summary>
        public MarriagePartnerType MarriagePartnerTag()
        {
            switch (Calculator.GetCivilStatus())
            {
                case CivilStatusType.A:
                case CivilStatusType.E:

                    return new MarriagePartnerType
                    {
                        SocialInsuranceIdentification = Calculator.GetSocialInsuranceIdentificationPartner(),
                        Lastname = Calculator.GetLastNamePartner(),
                        Firstname = Calculator.GetFirstNamePartner(),
                        DateOfBirth = Calculator.GetDateOfBirthPartner(),
                        SeparateAddress = SeparateAddressTag(),
                        Payment = PartnerPaymentTag()
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// Always returns an address: the separate address when GetIsSeparateAddress is true,
        /// otherwise the residence address, with all five fields taken from the same source.
        /// </summary>
        public AddressType SeparateAddressTag()
        {
            var address = new AddressType();

            if (Calculator.GetIsSeparateAddress())
            {
                address.Street = Calculator.GetStreetSeparateAddress();
                address.ComplementaryLine = Calculator.GetComplementaryLineSeparateAddress();
                address.ZIPCode = Calculator.GetZipCodeSeparateAddress();
                address.City = Calculator.GetCitySeparateAddress();
                address.Country = Calculator.GetCountrySeparateAddress();
            }
            else
            {
                address.Street = Calculator.GetStreetResidenceAddress();
                address.ComplementaryLine = Calculator.GetComplementaryLineResidenceAddress();
                address.ZIPCode = Calculator.GetZipCodeResidenceAddress();
                address.City = Calculator.GetCityResidenceAddress();
                address.Country = Calculator.GetCountryResidenceAddress();
            }

            return address;
        }

        /// <summary>
        /// Maps the partner income type code: 0 gives null so no payment is written, 1 selects
        /// WorkOrCompensatory and 2 selects Pension, each filled from WorkOrCompensatoryTag, 3
        /// gives an empty NoPayment item, and any other value returns a payment whose Item and
        /// ItemElementName stay at their defaults.
        /// </summary>
        public PartnerPaymentType PartnerPaymentTag()
        {
            int incomeType = Calculator.GetIncomeTypePartner();

            if (incomeType == 0)
                return null;

            var payment = new PartnerPaymentType();

            switch (incomeType)
            {
                case 1:
                    // ItemElementName tells the serializer which choice element Item stands for,
                    // so the two are always set as a pair.
                    payment.ItemElementName = ItemChoiceType.WorkOrCompensatory;
                    payment.Item = WorkOrCompensatoryTag();
                    break;

                case 2:
                    payment.ItemElementName = ItemChoiceType.Pension;
                    payment.Item = WorkOrCompensatoryTag();
                    break;

                case 3:
                    payment.ItemElementName = ItemChoiceType.NoPayment;
                    payment.Item = new EmptyType1();
                    break;
            }
            return payment;
        }

        /// <summary>
        /// Returns null when the Calculator reports a special postpayment for the month, and also
        /// when no entry, no mutation and no withdrawal apply.
        /// </summary>
        public DeclarationCategoryType DeclarationCategoryTag(CantonData canton, DateTime qstMonth)
        {
            if (Calculator.HasPostpaymentSpecial(qstMonth))
                return null;

            // Entry, Mutation and Withdrawal are evaluated independently, so an entry and a
            // withdrawal can appear in the same category.
            var cat = new DeclarationCategoryType
            {
                Entry = EntryTag(canton, qstMonth),
                Mutation = MutationTag(canton, qstMonth),
                Withdrawal = WithdrawalTag(canton, qstMonth)
            };

            // MutationTag returns an empty array, not null, when no reason applies, so Length == 0
            // is the test that decides here.
            if (cat.Entry == null && cat.Mutation?.Length == 0 && cat.Withdrawal == null)
                return null;

            return cat;
        }

        /// <summary>
        /// Returns null when GetEntryReason has no value; GetValidAsOfEntry is still called first,
        /// but its result is discarded in that case.
        /// </summary>
        public DeclarationCategoryDetailEntryType EntryTag(CantonData canton, DateTime qstMonth)
        {
            var entryType = new DeclarationCategoryDetailEntryType();

            DeclarationCategoryReasonEntryType? reason = Calculator.GetEntryReason(canton, qstMonth);
            DateTime validAsOf = Calculator.GetValidAsOfEntry(qstMonth);

            if (!reason.HasValue)
                return null;

            entryType.Reason = reason.Value;
            entryType.ValidAsOf = validAsOf;

            return entryType;
        }

        /// <summary>
        /// Asks the Calculator about every value of the mutation reason enum in declaration order
        /// and emits one detail per reason it confirms, each valid as of qstMonth itself; with
        /// none, the result is an empty array.
        /// </summary>
        public DeclarationCategoryDetailMutationType[] MutationTag(CantonData canton, DateTime qstMonth)
        {
            var detailTypes = new List<DeclarationCategoryDetailMutationType>();

            foreach (DeclarationCategoryReasonMutationType reason in System.Enum.GetValues(typeof(DeclarationCategoryReasonMutationType)))
            {
                if (Calculator.HasMutationReason(reason, qstMonth))
                {
                    var detailType = new DeclarationCategoryDetailMutationType
                    {
                        Reason = reason,
                        ValidAsOf = qstMonth
                    };
                    detailTypes.Add(detailType);
                }
            }
            return detailTypes.ToArray();
        }

        /// <summary>
        /// Returns null when GetWithdrawalReason has no value.
        /// </summary>
        public DeclarationCategoryDetailWithdrawalType WithdrawalTag(CantonData canton, DateTime qstMonth)
        {
            var withdrawal = new DeclarationCategoryDetailWithdrawalType();

            DeclarationCategoryReasonWithdrawalType? reason = Calculator.GetWithdrawalReason(canton, qstMonth);

            if (!reason.HasValue)
            {
                return null;
            }

            withdrawal.Reason = reason.Value;

            // A departure takes its date from GetExitDate, bounded by the first and last day of
            // qstMonth's month; every other reason is dated the day before qstMonth.
            if (withdrawal.Reason == DeclarationCategoryReasonWithdrawalType.Departure)
            {
                withdrawal.ValidAsOf = Calculator.GetExitDate(Tools.ConvertToFirstDayOfMonth(qstMonth), Tools.ConvertToLastDayOfMonth(qstMonth));
            }
            else
            {
                withdrawal.ValidAsOf = qstMonth.AddDays(-1);
            }
            return withdrawal;
        }

        /// <summary>
        /// Fills the partner's work details; GetStartPartner and GetEndPartner use
        /// DateTime.MinValue to mean no date, so such values are not assigned.
        /// </summary>
        public WorkOrCompensatoryType WorkOrCompensatoryTag()
        {
            var workCompensatory = new WorkOrCompensatoryType();
            // Only Employment and End raise Specified flags here; Workplace and Start have none,
            // and End's flag is set only when a date other than DateTime.MinValue is assigned.
            workCompensatory.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                WorkOrCompensatoryType work = sender as WorkOrCompensatoryType;
                switch (args.PropertyName)
                {
                    case "Employment":
                        work.EmploymentSpecified = true;
                        break;
                    case "End":
                        work.EndSpecified = true;
                        break;
                }
            };
            workCompensatory.Employment = Calculator.GetEmploymentPartner();
            workCompensatory.Workplace = Calculator.GetWorkplacePartner();

            DateTime start = Calculator.GetStartPartner();

            if (!start.Equals(DateTime.MinValue))
            {
                workCompensatory.Start = start;
            }

            DateTime end = Calculator.GetEndPartner();

            if (!end.Equals(DateTime.MinValue))
            {
                workCompensatory.End = end;
            }
            return workCompensatory;
        }

        /// <summary>
        /// Returns null when CheckConditionsForCurrent fails, which makes TaxAtSourceSalaryTags
        /// record zero current totals for the canton.
        /// </summary>
        public TaxAtSourceCurrentType CurrentTag(CantonData canton, DateTime qstMonth)
        {
            if (!Calculator.CheckConditionsForCurrent(canton, qstMonth))
                return null;

            // AscertainedTaxableEarning is always marked specified here, whereas in corrections it
            // is flagged only when it is non-zero and differs from TaxableEarning.
            return new TaxAtSourceCurrentType
            {
                workplaceIDRef = Calculator.GetWorkplaceId(canton, qstMonth),
                TaxableEarning = Calculator.GetTaxableEarning(canton, qstMonth),
                AscertainedTaxableEarning = Calculator.GetAscertainedTaxableEarning(canton, qstMonth),
                AscertainedTaxableEarningSpecified = true,
                TaxAtSource = Calculator.GetTaxAtSource(canton, qstMonth),
                DeclarationCategory = DeclarationCategoryTag(canton, qstMonth),
                Residence = ResidenceTag(qstMonth),
                TaxAtSourceCategory = TaxAtSourceCategoryTag(qstMonth)
            };
        }

        /// <summary>
        /// Special codes 0 and 4 select the plain tax code from GetQstCode; any other code goes
        /// through MapCodeCategory, so 1, 2 and 3 become categories A, B and C, and other values
        /// leave Item null.
        /// </summary>
        public TaxAtSourceCategoryType TaxAtSourceCategoryTag(DateTime currentMonth)
        {
            String predefinedCategory = Calculator.GetSpecialCode(currentMonth);
            var category = new TaxAtSourceCategoryType();

            // Convert.ToInt32 returns 0 for a null string, which takes the tax-code branch.
            int predefCat = Convert.ToInt32(predefinedCategory);
            if (predefCat == 0 || predefCat == 4)
            {
                category.ItemElementName = ItemChoiceType1.TaxCode;
                category.Item = Calculator.GetQstCode(currentMonth);
            }
            else
            {
                category.ItemElementName = ItemChoiceType1.PredefinedCategory;
                category.Item = MapCodeCategory(predefinedCategory);
            }
            return category;
        }

        /// <summary>
        /// Wraps whatever items GetResidence returns for the month without inspecting them.
        /// </summary>
        public TaxAtSourceResidenceType ResidenceTag(DateTime currentMonth)
        {
            return new TaxAtSourceResidenceType { Items = Calculator.GetResidence(currentMonth) };
        }

        /// <summary>
        /// Builds one recapitulation per period from GetPeriodsForCanton called with false, where
        /// HistoryTags passes true, and adds a year total to the Totalizer for each period.
        /// </summary>
        public TaxAtSourceRecapitulationType[] RecapitulationTag(CantonData canton, DateTime qstMonth)
        {
            var recapPeriods = new List<TaxAtSourceRecapitulationType>();
            List<TaxCodePeriodItem> qstPeriods = Calculator.GetPeriodsForCanton(qstMonth, canton, false);

            foreach (TaxCodePeriodItem item in qstPeriods)
            {
                var recapItem = new TaxAtSourceRecapitulationType();
                // Each cumulative figure handled here is flagged as specified only when it is
                // non-zero, so zero amounts are not written; TaxableEarningCumulative and
                // TaxAtSourceCumulative have no flag handling.
                recapItem.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
                {
                    TaxAtSourceRecapitulationType recapType = sender as TaxAtSourceRecapitulationType;

                    switch (args.PropertyName)
                    {
                        case "ChurchTaxCumulative":
                            if (recapType.ChurchTaxCumulative != 0)
                                recapType.ChurchTaxCumulativeSpecified = true;
                            break;
                        case "TerminationPayCumulative":
                            if (recapType.TerminationPayCumulative != 0)
                                recapType.TerminationPayCumulativeSpecified = true;
                            break;
                        case "SporadicBenefitsCumulative":
                            if (recapType.SporadicBenefitsCumulative != 0)
                                recapType.SporadicBenefitsCumulativeSpecified = true;
                            break;
                        case "OwnershipRightCumulative":
                            if (recapType.OwnershipRightCumulative != 0)
                                recapType.OwnershipRightCumulativeSpecified = true;
                            break;
                        case "BoardOfDirectorsRemunerationCumulative":
                            if (recapType.BoardOfDirectorsRemunerationCumulative != 0)
                                recapType.BoardOfDirectorsRemunerationCumulativeSpecified = true;
                            break;
                        case "FamilyIncomeCumulative":
                            if (recapType.FamilyIncomeCumulative != 0)
                                recapType.FamilyIncomeCumulativeSpecified = true;
                            break;
                        case "ChargesEffectiveCumulative":
                            if (recapType.ChargesEffectiveCumulative != 0)
                                recapType.ChargesEffectiveCumulativeSpecified = true;
                            break;
                        case "ChargesLumpSumCumulative":
                            if (recapType.ChargesLumpSumCumulative != 0)
                                recapType.ChargesLumpSumCumulativeSpecified = true;
                            break;
                    }
                };

                // Workplace and last tax rate are looked up at the end of the period
                // (item.Period.until), not at qstMonth.
                recapItem.lastWorkplaceIDRef = Calculator.GetWorkplaceId(canton, item.Period.until);
                recapItem.Period = item.Period;
                recapItem.LastTax = Calculator.GetLastTaxRate(item.Period.until);
                // Figures 1 and 2 come from GetRecapFigureForCanton and figures 3 to 10 from
                // GetSalaryRecapByFigure, the index selecting the figure; each assignment fires
                // the handler above.
                recapItem.TaxableEarningCumulative = Calculator.GetRecapFigureForCanton(item.Period, canton, 1);
                recapItem.TaxAtSourceCumulative = Calculator.GetRecapFigureForCanton(item.Period, canton, 2);
                recapItem.ChurchTaxCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 3);
                recapItem.TerminationPayCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 4);
                recapItem.SporadicBenefitsCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 5);
                recapItem.OwnershipRightCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 6);
                recapItem.BoardOfDirectorsRemunerationCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 7);
                recapItem.FamilyIncomeCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 8);
                recapItem.ChargesEffectiveCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 9);
                recapItem.ChargesLumpSumCumulative = Calculator.GetSalaryRecapByFigure(item.Period, canton, 10);
                // GrantTaxAtSourceCode depends only on qstMonth, so it is the same for every
                // period of the canton.
                recapItem.GrantTaxAtSourceCode = Calculator.HasGrantTaxCode(qstMonth);
                recapItem.WorkDaysCumulativeCH = Calculator.WorkdaysInCHCumulative(item.Period, canton);
                recapPeriods.Add(recapItem);

                var totals = new QstSalaryTotals();
                // The year total always spans 1 January of qstMonth's year to the last day of
                // qstMonth's month, whatever item.Period is, so a canton with several periods adds
                // several totals over the same span.
                totals.Period.from = new DateTime(qstMonth.Year, 1, 1);
                totals.Period.until = Tools.ConvertToLastDayOfMonth(qstMonth);
                totals.TaxableEarnings = recapItem.TaxableEarningCumulative;
                totals.TaxAtSource = recapItem.TaxAtSourceCumulative;
                // Commission is read with figure index 10000 through GetRecapFigureForCanton for
                // the same period as the cumulative amounts.
                totals.Commission = Calculator.GetRecapFigureForCanton(item.Period, canton, 10000);
                Totalizer.AddTotalsYear(totals, canton);
            }

            return recapPeriods.ToArray();
        }

        /// <summary>
        /// Lists every period from GetPeriodsForCanton with the flag true, giving each only its
        /// period and tax category; nothing is added to the Totalizer.
        /// </summary>
        public TaxAtSourceHistoryType[] HistoryTags(CantonData canton, DateTime qstMonth)
        {
            var historyPeriods = new List<TaxAtSourceHistoryType>();
            List<TaxCodePeriodItem> qstPeriods = Calculator.GetPeriodsForCanton(qstMonth, canton, true);

            foreach (TaxCodePeriodItem item in qstPeriods)
            {
                var historyItem = new TaxAtSourceHistoryType
                {
                    Period = item.Period,
                    TaxAtSourceCategory = new TaxAtSourceCategoryType()
                };

                // Compared as strings, so only the exact text 0 or 4 selects the tax code;
                // anything else goes to MapCodeCategory, which yields null for values other than 1
                // to 3.
                if (item.PredefinedCategory == 0.ToString() || item.PredefinedCategory == 4.ToString())
                {
                    historyItem.TaxAtSourceCategory.Item = item.TaxCode;
                    historyItem.TaxAtSourceCategory.ItemElementName = ItemChoiceType1.TaxCode;
                }
                else
                {
                    historyItem.TaxAtSourceCategory.Item = MapCodeCategory(item.PredefinedCategory);
                    historyItem.TaxAtSourceCategory.ItemElementName = ItemChoiceType1.PredefinedCategory;
                }
                historyPeriods.Add(historyItem);
            }
            return historyPeriods.ToArray();
        }

        /// <summary>
        /// Builds the reported corrections for the canton: each group that is not confirm-only
        /// becomes one element that cancels the old values and states the new ones, and adds two
        /// correction entries to the Totalizer.
        /// </summary>
        public TaxAtSourceCorrectionType[] CorrectionTags(CantonData canton, DateTime qstMonth)
        {
            CorrectionRecordGroup[] correction = Calculator.GetCorrectionRecords(qstMonth, canton);

            // null if no corrections for current month
            if (correction == null)
                return null;

            var correctionTags = new List<TaxAtSourceCorrectionType>();

            foreach (CorrectionRecordGroup group in correction)
            {
                // do not submit the canton index that is only for confirmation
                if (group.ConfirmOnly)
                    continue;

                decimal newCommission;
                decimal oldCommission;

                // CreateEmptyCorrectionTag has already subscribed the Specified listener to both
                // Item and New, so each assignment below sets its flag.
                TaxAtSourceCorrectionType correctionTag = CreateEmptyCorrectionTag();
                correctionTag.Month = group.Old.Month.ToString("yyyy-MM");
                // Item is the TaxAtSourceCorrectionOldType created in CreateEmptyCorrectionTag, so
                // this cast does not yield null.
                TaxAtSourceCorrectionOldType old = correctionTag.Item as TaxAtSourceCorrectionOldType;

                old.TaxAtSourceCategory = TaxCategoryFromCorrection(group.Old);

                // The old side is reported with its sign reversed only when the old record belongs
                // to this canton; old taxable earnings of 5000 become -5000, while a record from
                // another canton contributes zeros.
                if (canton.CantonShort == group.Old.Canton)
                {
                    // TaxableEarning is set before AscertainedTaxableEarning because the listener
                    // compares the two when the latter changes.
                    old.TaxableEarning = -group.Old.TaxableEarnings;
                    old.AscertainedTaxableEarning = -group.Old.AscertainedEarning;
                    old.TaxAtSource = -group.Old.TaxAmount;
                    oldCommission = -group.Old.TaxCommission;
                }
                else
                {
                    old.TaxableEarning = Tools.Cvt2DecimalForm(0);
                    old.AscertainedTaxableEarning = Tools.Cvt2DecimalForm(0);
                    old.TaxAtSource = Tools.Cvt2DecimalForm(0);
                    oldCommission = Tools.Cvt2DecimalForm(0);
                }

                // Mutation reasons are listed for every group; Entry is added when the new record
                // belongs to this canton and Withdrawal when it does not.
                correctionTag.New.DeclarationCategory = new DeclarationCategoryType { Mutation = MutationReasonsFromCorrection(group, canton) };
                correctionTag.New.TaxAtSourceCategory = TaxCategoryFromCorrection(group.New);

                // With old 5000 and new 5200 in the same canton, the element carries -5000 and
                // 5200, a net change of +200.
                if (canton.CantonShort == group.New.Canton)
                {
                    correctionTag.New.DeclarationCategory.Entry = EntryReasonFromCorrection(group, canton);
                    correctionTag.New.TaxableEarning = group.New.TaxableEarnings;
                    correctionTag.New.AscertainedTaxableEarning = group.New.AscertainedEarning;
                    correctionTag.New.TaxAtSource = group.New.TaxAmount;
                    newCommission = group.New.TaxCommission;
                }
                else
                {
                    correctionTag.New.DeclarationCategory.Withdrawal = WithdrawalReasonFromCorrection(group, canton);
                    correctionTag.New.TaxableEarning = Tools.Cvt2DecimalForm(0);
                    correctionTag.New.AscertainedTaxableEarning = Tools.Cvt2DecimalForm(0);
                    correctionTag.New.TaxAtSource = Tools.Cvt2DecimalForm(0);
                    newCommission = Tools.Cvt2DecimalForm(0);
                }

                correctionTags.Add(correctionTag);

                // Totals are keyed by the canton named in each record, not the canton being
                // visited, so a move between cantons charges the old and new cantons separately; a
                // zeroed side adds zero.
                var sumOutQstSalaryTotals = new QstSalaryTotals
                {
                    Month = group.Old.Month,
                    TaxableEarnings = old.TaxableEarning,
                    TaxAtSource = old.TaxAtSource,
                    Commission = oldCommission,
                };

                var newQstSalaryTotals = new QstSalaryTotals
                {
                    Month = group.New.Month,
                    TaxableEarnings = correctionTag.New.TaxableEarning,
                    TaxAtSource = correctionTag.New.TaxAtSource,
                    Commission = newCommission,
                };

                // CantonType is derived from the short code through Tools.GetKanton because the
                // records store only the short code.
                var sumOutCantonData = new CantonData
                {
                    CantonShort = group.Old.Canton,
                    CantonType = Tools.GetKanton(group.Old.Canton)
                };

                var newCantonData = new CantonData
                {
                    CantonShort = group.New.Canton,
                    CantonType = Tools.GetKanton(group.New.Canton)
                };

                Totalizer.AddCorrections(sumOutQstSalaryTotals, sumOutCantonData);
                Totalizer.AddCorrections(newQstSalaryTotals, newCantonData);
            }

            // Returns null rather than an empty array when every group was confirm-only.
            return (correctionTags.Count > 0) ? correctionTags.ToArray() : null;
        }

        /// <summary>
        /// Handles the groups that CorrectionTags skips, so given the same records from
        /// GetCorrectionRecords each group ends up in exactly one of the two outputs.
        /// </summary>
        public CorrectionConfirmedType[] CorrectionConfirmedTags(CantonData canton, DateTime qstMonth)
        {
            CorrectionRecordGroup[] correction = Calculator.GetCorrectionRecords(qstMonth, canton);

            // null if no correction for confirmation
            if (correction == null)
                return null;

            var correctionTypes = new List<CorrectionConfirmedType>();
            foreach (CorrectionRecordGroup group in correction)
            {
                if (group.ConfirmOnly)
                {
                    // The amounts are differences new minus old, so old 5000 and new 5200 give
                    // 200; both Specified flags are set directly because no listener is attached.
                    var confirmedType = new CorrectionConfirmedType
                    {
                        Month = group.Old.Month.ToString("yyyy-MM"),
                        TaxableEarning = group.New.TaxableEarnings - group.Old.TaxableEarnings,
                        TaxableEarningSpecified = true,
                        TaxAtSource = group.New.TaxAmount - group.Old.TaxAmount,
                        TaxAtSourceSpecified = true
                    };
                    correctionTypes.Add(confirmedType);

                    // Both sides are totalled whatever canton is being visited, the old amounts
                    // negated and the new ones positive, and the canton data here carries only the
                    // short code.
                    var sumOutQstSalaryTotals = new QstSalaryTotals
                    {
                        Month = group.Old.Month,
                        TaxableEarnings = -group.Old.TaxableEarnings,
                        TaxAtSource = -group.Old.TaxAmount,
                        Commission = -group.Old.TaxCommission
                    };

                    var sumOutCantonData = new CantonData
                    {
                        CantonShort = group.Old.Canton,
                    };
                    Totalizer.AddCorrections(sumOutQstSalaryTotals, sumOutCantonData);

                    var newQstSalaryTotals = new QstSalaryTotals
                    {
                        Month = group.Old.Month,
                        TaxableEarnings = group.New.TaxableEarnings,
                        TaxAtSource = group.New.TaxAmount,
                        Commission = group.New.TaxCommission
                    };

                    var newCantonData = new CantonData
                    {
                        CantonShort = group.New.Canton
                    };
                    Totalizer.AddCorrections(newQstSalaryTotals, newCantonData);
                }
            }
            return (correctionTypes.Count > 0) ? correctionTypes.ToArray() : null;
        }

        // private methods

        bool FilterCanton(CantonData canton, ELMStart.ELM.FilterData filter)
        {
            // Returns the filter's flag for the canton's type; a type without a case falls through
            // to false.
            switch (canton.CantonType)
            {
                case CantonAddressType.AG:
                    return (filter.Qst_Kt_AG) ? true : false;
                case CantonAddressType.AI:
                    return (filter.Qst_Kt_AI) ? true : false;
                case CantonAddressType.AR:
                    return (filter.Qst_Kt_AR) ? true : false;
                case CantonAddressType.BE:
                    return (filter.Qst_Kt_BE) ? true : false;
                case CantonAddressType.BL:
                    return (filter.Qst_Kt_BL) ? true : false;
                case CantonAddressType.BS:
                    return (filter.Qst_Kt_BS) ? true : false;
                case CantonAddressType.FR:
                    return (filter.Qst_Kt_FR) ? true : false;
                case CantonAddressType.GE:
                    return (filter.Qst_Kt_GE) ? true : false;
                case CantonAddressType.GL:
                    return (filter.Qst_Kt_GL) ? true : false;
                case CantonAddressType.GR:
                    return (filter.Qst_Kt_GR) ? true : false;
                case CantonAddressType.JU:
                    return (filter.Qst_Kt_JU) ? true : false;
                case CantonAddressType.LU:
                    return (filter.Qst_Kt_LU) ? true : false;
                case CantonAddressType.NE:
                    return (filter.Qst_Kt_NE) ? true : false;
                case CantonAddressType.NW:
                    return (filter.Qst_Kt_NW) ? true : false;
                case CantonAddressType.OW:
                    return (filter.Qst_Kt_OW) ? true : false;
                case CantonAddressType.SG:
                    return (filter.Qst_Kt_SG) ? true : false;
                case CantonAddressType.SH:
                    return (filter.Qst_Kt_SH) ? true : false;
                case CantonAddressType.SO:
                    return (filter.Qst_Kt_SO) ? true : false;
                case CantonAddressType.SZ:
                    return (filter.Qst_Kt_SZ) ? true : false;
                case CantonAddressType.TG:
                    return (filter.Qst_Kt_TG) ? true : false;
                case CantonAddressType.TI:
                    return (filter.Qst_Kt_TI) ? true : false;
                case CantonAddressType.UR:
                    return (filter.Qst_Kt_UR) ? true : false;
                case CantonAddressType.VD:
                    return (filter.Qst_Kt_VD) ? true : false;
                case CantonAddressType.VS:
                    return (filter.Qst_Kt_VS) ? true : false;
                case CantonAddressType.ZG:
                    return (filter.Qst_Kt_ZG) ? true : false;
                case CantonAddressType.ZH:
                    return (filter.Qst_Kt_ZH) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Returns null when Tools.MapEntryReason cannot map the stored reason; otherwise the entry
        /// is valid from the first day of the month of ReasonsValidOf.
        /// </summary>
        private DeclarationCategoryDetailEntryType EntryReasonFromCorrection(CorrectionRecordGroup group, CantonData currentCanton)
        {
            DeclarationCategoryReasonEntryType? reason = Tools.MapEntryReason(group.New.EntryReason);

            if (!reason.HasValue)
                return null;

            var type = new DeclarationCategoryDetailEntryType
            {
                Reason = reason.Value,
                ValidAsOf = Tools.ConvertToFirstDayOfMonth(group.ReasonsValidOf)
            };
            return type;
        }

        /// <summary>
        /// Tests every mutation reason against the new record's MutationReasons through
        /// Tools.IsMutationReasonSet and emits those set, all dated the first day of
        /// ReasonsValidOf's month.
        /// </summary>
        private DeclarationCategoryDetailMutationType[] MutationReasonsFromCorrection(CorrectionRecordGroup group, CantonData currentCanton)
        {
            var detailTypes = new List<DeclarationCategoryDetailMutationType>();
            foreach (DeclarationCategoryReasonMutationType reason in System.Enum.GetValues(typeof(DeclarationCategoryReasonMutationType)))
            {
                if (Tools.IsMutationReasonSet(group.New.MutationReasons, reason))
                {
                    var detailType = new DeclarationCategoryDetailMutationType
                    {
                        Reason = reason,
                        ValidAsOf = Tools.ConvertToFirstDayOfMonth(group.ReasonsValidOf)
                    };
                    detailTypes.Add(detailType);
                }
            }
            return detailTypes.ToArray();
        }

        /// <summary>
        /// Returns null when Tools.MapWithdrawalReason cannot map the stored reason.
        /// </summary>
        private DeclarationCategoryDetailWithdrawalType WithdrawalReasonFromCorrection(CorrectionRecordGroup group, CantonData currentCanton)
        {
            DeclarationCategoryReasonWithdrawalType? reason = Tools.MapWithdrawalReason(group.New.WithdrawlReason);

            if (!reason.HasValue)
                return null;

            DateTime validAsOf = new DateTime();

            // If the canton changed and the visited canton is the one being left, the withdrawal
            // is dated the last day of the month before ReasonsValidOf, otherwise the last day of
            // ReasonsValidOf's own month; with ReasonsValidOf in month M, the leaving canton gets
            // the end of M-1.
            if (group.Old.Canton != group.New.Canton
                && group.Old.Canton == currentCanton.CantonShort)
            {
                validAsOf = Tools.ConvertToLastDayOfMonth(group.ReasonsValidOf.AddMonths(-1));
            }
            else
            {
                validAsOf = Tools.ConvertToLastDayOfMonth(group.ReasonsValidOf);
            }

            var detailType = new DeclarationCategoryDetailWithdrawalType
            {
                Reason = reason.Value,
                ValidAsOf = validAsOf
            };
            return detailType;
        }

        /// <summary>
        /// Maps a correction record's category: 0 and 4 give its tax code, 1 to 3 give predefined
        /// categories A to C, and any other value leaves Item and ItemElementName at their
        /// defaults.
        /// </summary>
        private TaxAtSourceCategoryType TaxCategoryFromCorrection(CorrectionRecord record)
        {
            var category = new TaxAtSourceCategoryType();

            long predefinedCategory = Convert.ToInt64(record.PredefinedCategory);
            switch (predefinedCategory)
            {
                case 0:
                case 4:
                    category.Item = record.TaxCode;
                    category.ItemElementName = ItemChoiceType1.TaxCode;
                    break;
                case 1:
                    category.Item = CategoryPredefinedType.A;
                    category.ItemElementName = ItemChoiceType1.PredefinedCategory;
                    break;
                case 2:
                    category.Item = CategoryPredefinedType.B;
                    category.ItemElementName = ItemChoiceType1.PredefinedCategory;
                    break;
                case 3:
                    category.Item = CategoryPredefinedType.C;
                    category.ItemElementName = ItemChoiceType1.PredefinedCategory;
                    break;
            }
            return category;
        }

        /// <summary>
        /// Creates a correction with fresh old and new parts and one listener shared by both; the
        /// listener uses dynamic because the two parts are different types, so each must expose the
        /// property names used below at run time.
        /// </summary>
        private TaxAtSourceCorrectionType CreateEmptyCorrectionTag()
        {
            void changeListener(object sender, PropertyChangedEventArgs args)
            {
                dynamic element = sender;

                switch (args.PropertyName)
                {
                    case "TaxableEarning":

                        element.TaxableEarningSpecified = true;
                        break;
                    case "AscertainedTaxableEarning":
                        // AscertainedTaxableEarning is flagged only when it is non-zero and
                        // differs from TaxableEarning, so it is not written when it adds nothing;
                        // this depends on TaxableEarning having been assigned first.
                        if (element.AscertainedTaxableEarning != element.TaxableEarning && element.AscertainedTaxableEarning != 0)
                        {
                            element.AscertainedTaxableEarningSpecified = true;
                        }
                        break;
                    case "TaxAtSource":
                        element.TaxAtSourceSpecified = true;
                        break;
                }
            };

            TaxAtSourceCorrectionType correction = new TaxAtSourceCorrectionType
            {
                Item = new TaxAtSourceCorrectionOldType(),
                New = new TaxAtSourceCorrectionNewType()
            };

            // Subscribing here, before any value is set, is what lets CorrectionTags rely on the
            // flags being set by its assignments.
            correction.Item.PropertyChanged += new PropertyChangedEventHandler(changeListener);
            correction.New.PropertyChanged += new PropertyChangedEventHandler(changeListener);

            return correction;
        }

        /// <summary>
        /// Returns A, B or C for 1, 2 or 3 and null for any other number.
        /// </summary>
        private CategoryPredefinedType? MapCodeCategory(String predefinedCategory)
        {
            switch (Convert.ToInt64(predefinedCategory))
            {
                case 1: return CategoryPredefinedType.A;
                case 2: return CategoryPredefinedType.B;
                case 3: return CategoryPredefinedType.C;
            }
            return null;
        }
    }
}
