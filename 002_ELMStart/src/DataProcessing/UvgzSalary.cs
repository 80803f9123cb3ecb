/*
 * Builds the UVGZ salary entries for one staff member at a time and feeds them into UvgzTotals for
 * the company totals. Do resets the person's insurance periods and lets DefinePeriods derive them,
 * per UVGZ type, from the person's deductions. It then writes one UVGZLAACSalaryType per period
 * into the staff array. DefinePeriods runs DefineCalcPeriods and DefinePostPaymentPeriod once for
 * each type, then runs DefineCalcPeriods a last time on the merged list. The fields uvgzType and
 * finalTreatment carry the active type and pass between these calls. DoTotals, DoInstitutions and
 * DoJobs read what the per-person calls have accumulated in totals.
 */
using System.Linq;

namespace ELMStart.DataProcessing
{
    using ELM;
    using ELMStart.Enum;
    using Helper;
    using Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using DataProcessing.Totals;

    /// <summary>
    /// Insurance type 4 of the DataProcessingBase pipeline. One instance serves many persons, so
    /// per-person state is reset at the start of Do.
    /// </summary>
    internal class UvgzSalary : DataProcessingBase
    {
        /// <summary>
        /// Accumulates every salary entry built in DoOnePeriod; it is shared by all persons this
        /// instance processes.
        /// </summary>
        private readonly UvgzTotals totals;
        /// <summary>
        /// Type currently handled by DefinePeriods; DefinePostPaymentPeriod reads it to pick
        /// deductions of the same type.
        /// </summary>
        private UvgzType uvgzType;
        /// <summary>
        /// False while the periods of a single type are chained. True for the last pass over the
        /// merged, sorted list, where the last period of each code is stretched to the year end.
        /// </summary>
        private bool finalTreatment;

        #region Constructor

        public UvgzSalary(SalaryDeclarationType sd, FilterData filter) : base(sd, filter)
        {
            InsuType = 4; // UVGZ
            // Counts salary entries across all persons; DoSalaryTags writes the count to the
            // company counters.
            NumberOfSalaryTags = 0;
            totals = new UvgzTotals(SD);
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// rowCnt indexes SD.Company.Staff and must belong to pid. When no period is found, the
        /// person's UVGZLAACSalaries is left as it was.
        /// </summary>
        public override void Do(int rowCnt, string pid)
        {
            Pid = pid;

            InsurancePeriods.Clear();
            FilterPersonDeduction();
            DefinePeriods();
            if (InsurancePeriods.Count > 0)
            {
                int periodCntr = 0;

                // The array size equals the period count, and periodCntr indexes it in list order,
                // which DefinePeriods has sorted by From.
                SD.Company.Staff[rowCnt].UVGZLAACSalaries = new UVGZLAACSalaryType[InsurancePeriods.Count];

                foreach (InsurancePeriod period in InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, periodCntr);
                    periodCntr++;
                }
            }
        }

        /// <summary>
        /// Totals come first, then the tag counter, so the counters reflect every DoOnePeriod call
        /// made so far.
        /// </summary>
        public override void DoTotals()
        {
            totals.DoTotals();
            DoSalaryTags();
        }

        public override void DoSalaryTags()
        {
            SD.Company.SalaryCounters.NumberOfUVGZLAACSalaryTags = NumberOfSalaryTags;
            SD.Company.SalaryCounters.NumberOfUVGZLAACSalaryTagsSpecified = true;
        }

        public GenericCustomerIdentificationMultiType[] DoInstitutions()
        {
            return totals.DoInstitutions();
        }

        public ControlsMultiType[] DoJobs()
        {
            return totals.DoJobs();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Base and contributory salary are both summed over the calc window From_Calc to To_Calc,
        /// not over From to To. A period can therefore collect salary booked earlier in its start
        /// month, or after its end up to the year end.
        /// </summary>
        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            UVGZLAACSalaryType uvgzSalary = new UVGZLAACSalaryType();
            // The institution row is looked up by deduction code, and its CodeDescDe column
            // becomes the ID reference.
            DataRow institution = Tools.GetInstitutionFromDeduction(DB, period.DeductionCode);
            uvgzSalary.institutionIDRef = Tools.BuildID(institution["CodeDescDe"].ToString());
            uvgzSalary.AccountingTime = new TimePeriodType { from = period.From, until = period.To };
            uvgzSalary.UVGZLAACCode = period.InsuranceCode;
            // UVGZ ==> BaseSalary=Lohnpositionen (26011)
            uvgzSalary.UVGZLAACBaseSalary =  Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_GrossIncome), period.From_Calc, period.To_Calc));

            // For an insured code, the contributory salary uses the UVGZ1 or UVGZ2 salary type
            // chosen by deduction code; an unknown code gives an empty key and leaves the field
            // unset. Uninsured codes get zero.
            if (IsInsured(uvgzSalary.UVGZLAACCode))
            {
                string key = GetElmParamKey(period);
                //ContributorySalary (Beitragspflichtiger Lohn) = Lohn GIVEDGINSSLNL2011LAAC bzw GIVEDGINSSLNL2012LAAC
                if (!string.IsNullOrEmpty(key))
                    uvgzSalary.UVGZLAACContributorySalary = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, Pid, key, period.From_Calc, period.To_Calc));
            }
            else
            {
                uvgzSalary.UVGZLAACContributorySalary = Tools.Cvt2DecimalForm(0m);
            }
            // Geschlecht
            int sex = Tools.GetPerson(DB, Pid).Field<string>("Gender") == Convert.ToString((int)PersonGenderEnum.MALE) ?  (int)PersonGenderEnum.MALE : (int)PersonGenderEnum.FEMALE;

            // sex is MALE only when the Gender column holds the text of the MALE value; any other
            // text, including null, counts as FEMALE. AddTotals splits the totals by it.
            totals.AddTotals(uvgzSalary, period.DeductionCode, sex);
            NumberOfSalaryTags++;
            SD.Company.Staff[rowCnt].UVGZLAACSalaries[periodCounter] = uvgzSalary;
        }

        /// <summary>
        /// Each UvgzType is handled on its own: its periods are rebuilt from scratch, chained, and
        /// given a post-payment period if needed. The results are then merged and sorted by From.
        /// Enum.GetValues yields UVGZ1 before UVGZ2.
        /// </summary>
        protected override void DefinePeriods()
        {
            List<InsurancePeriod> resultList = new List<InsurancePeriod>();
            foreach (UvgzType type in Enum.GetValues(typeof(UvgzType)))
            {
                uvgzType = type;
                InsurancePeriods.Clear();
                foreach (DataRow deductionRow in FilterPersonDeductions)
                {
                    InsurancePeriod insurancePeriod = PeriodHdlr.DefinePeriodInsurance(
                        Tools.GetRowDateMax(deductionRow, "ValidFrom"),
                        Tools.GetRowDateMax(deductionRow, "ValidTo"),
                        AdjustPeriodsToTransmitterYear: true);

                    // Deductions that PeriodHdlr turns into null are dropped; the rest are kept
                    // only if their code maps to this round's type.
                    if (insurancePeriod != null)
                    {
                        insurancePeriod.DeductionCode = deductionRow.Field<string>("Code");
                        if (MapDeductionCodeToUvgzType(insurancePeriod.DeductionCode) == uvgzType)
                        {
                            insurancePeriod.InsuranceCode = deductionRow.Field<string>("InCode");
                            InsurancePeriods.Add(insurancePeriod);
                        }
                    }
                }
                // Chaining pass for this type only, so UVGZ1 and UVGZ2 periods never cut each
                // other's calc end.
                finalTreatment = false;
                DefineCalcPeriods();
                // Post payments are searched in the salary type that belongs to this round's UVGZ
                // kind.
                string[] salaryTypes = new string[1];
                if (uvgzType == UvgzType.UVGZ1)
                {
                    salaryTypes[0] = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz1Salary);
                }
                else
                {
                    salaryTypes[0] = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz2Salary);
                }
                DefinePostPaymentPeriod(DefinePostPaymentsSalaryTypes(salaryTypes));

                foreach (InsurancePeriod period in InsurancePeriods)
                {
                    resultList.Add(period);
                }
            }

            // The merged list replaces InsurancePeriods. The final pass recomputes From_Calc and
            // To_Calc of every non-post-payment period from From and To, then moves the last
            // period of each code to the year end.
            InsurancePeriods.Clear();
            resultList.Sort(delegate(InsurancePeriod x, InsurancePeriod y)
            {
                return x.From.CompareTo(y.From);
            });
            InsurancePeriods = resultList;
            finalTreatment = true;
            DefineCalcPeriods();
        }

        /// <summary>
        /// Post-payment periods are skipped and keep the window set in DefinePostPaymentPeriod.
        /// </summary>
        protected override void DefineCalcPeriods()
        {
            for (int i = 0; i < InsurancePeriods.Count; i++)
            {
                if (InsurancePeriods[i].IsPostPayment == false)
                {
                    // Example: a period from the 15th of March gets From_Calc on the 1st of March.
                    // If it is not the first period, the previous period's To_Calc becomes the
                    // last day of February.
                    bool firstPeriod = (i == 0);
                    var lastPeriod = IsLastPeriod(InsurancePeriods, i);

                    // Immer von Anfang eines Monats
                    InsurancePeriods[i].From_Calc = new DateTime(InsurancePeriods[i].From.Year, InsurancePeriods[i].From.Month, 1);
                    InsurancePeriods[i].To_Calc = InsurancePeriods[i].To;
                    //Sortiert von Anfang bis Ende Betriebsdauer
                    if (!firstPeriod && !finalTreatment)
                    {
                        // Die vorhergehende Periode muss bis zum ersten Datum der aktuellen Periode rechnen
                        InsurancePeriods[i - 1].To_Calc = InsurancePeriods[i].From_Calc.AddDays(-1);
                        /* _____SAA_|_ein _____VZA_|_1. Periode _UVGZ1_|_2. Periode _UVGZ2_|LOHN endet hier
                                         <===========|>   To direkt --^
                                                        To_Calc --^                  */
                    }
                    // In the final pass, the last period of each insurance code, or the last
                    // period overall when all codes agree, runs to YearEnd.
                    if (lastPeriod && finalTreatment)
                    {
                        InsurancePeriods[i].To_Calc = Program.ELMMain.YearEnd;
                    }
                }
            }
        }

        /// <summary>
        /// A post payment is considered only when the type's first period does not start on
        /// YearStart. The window runs from YearStart to the day before the first period's calc
        /// start, or over the whole year when the type has no period.
        /// </summary>
        protected override void DefinePostPaymentPeriod(string satList)
        {
            InsurancePeriods.OrderBy(x => x.From);

            if (InsurancePeriods.Count > 0 && InsurancePeriods.First().From == Program.ELMMain.YearStart)
            {
                // Nachzahlung nicht notwendig
                return;
            }

            DateTime from_PostPayment =
                Program.ELMMain.YearStart;
            DateTime to_PostPayment =
                InsurancePeriods.Count == 0 ? Program.ELMMain.YearEnd : InsurancePeriods.First().From_Calc.AddDays(-1);

            // Pruefung ob Lohnzahlung vorhanden 
            decimal Ahv_Base = Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_HasPostPayment),
                                Program.ELMMain.YearStart, Program.ELMMain.YearEnd);
            // Two checks must pass: a positive total of the HasPostPayment salary type over the
            // whole year, and at least one salary of satList within the window.
            if (Ahv_Base > 0.0m)
            {
                if (PostPaymentExists(satList, from_PostPayment, to_PostPayment))
                {
                    var newPeriod = new InsurancePeriod()
                    {
                        From_Calc = from_PostPayment,
                        To_Calc = to_PostPayment
                    };

                    // Uses the first deduction of the same type that ended before the year, with
                    // From no earlier than one year before YearStart. Example: a deduction
                    // starting three years back is clamped to YearStart minus one year. The break
                    // limits each type to at most one post-payment period.
                    foreach (DataRow dataRow in FilterPersonDeductions)
                    {
                        if (MapDeductionCodeToUvgzType(dataRow.Field<string>("Code")) == uvgzType &&
                            Tools.GetRowDateMax(dataRow, "ValidTo") < Program.ELMMain.YearStart)
                        {
                            newPeriod.From = dataRow.Field<DateTime>("ValidFrom");
                            if (DateTime.Compare(newPeriod.From, Program.ELMMain.YearStart.AddYears(-1)) < 0)
                            {
                                newPeriod.From = Program.ELMMain.YearStart.AddYears(-1);
                            }

                            newPeriod.To = dataRow.Field<DateTime>("ValidTo");

                            newPeriod.InsuranceCode = dataRow.Field<string>("InCode");
                            newPeriod.DeductionCode = dataRow.Field<string>("Code");
                            newPeriod.IsPostPayment = true;

                            InsurancePeriods.Add(newPeriod);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when any salary of the listed types is booked for the person within the window.
        /// </summary>
        private bool PostPaymentExists(string satList, DateTime from_PostPayment, DateTime to_PostPayment)
        {
            return
                Tools.GetSalaryListForPeriod(DB, Pid, satList, from_PostPayment, to_PostPayment).Count > 0;
        }
        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Codes ending in 11 map to UVGZ1 and codes ending in 12 map to UVGZ2. Any other code also
        /// falls to UVGZ1, unlike in GetElmParamKey.
        /// </summary>
        private UvgzType MapDeductionCodeToUvgzType(string deductionCode)
        {
            switch (deductionCode)
            {
                case "UVGZ11": return UvgzType.UVGZ1;
                case "UVGZ12": return UvgzType.UVGZ2;

                case "LAAC11": return UvgzType.UVGZ1;
                case "LAAC12": return UvgzType.UVGZ2;

                case "LAINFS11": return UvgzType.UVGZ1;
                case "LAINFS12": return UvgzType.UVGZ2;
                default: return UvgzType.UVGZ1;
            }
        }

        /// <summary>
        /// Same code mapping as MapDeductionCodeToUvgzType, but an unknown code gives an empty key,
        /// which DoOnePeriod takes as no contributory salary.
        /// </summary>
        private string GetElmParamKey(InsurancePeriod period)
        {
            switch (period.DeductionCode)
            {
                case "UVGZ11": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz1Salary);
                case "UVGZ12": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz2Salary);

                case "LAAC11": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz1Salary);
                case "LAAC12": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz2Salary);

                case "LAINFS11": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz1Salary);
                case "LAINFS12": return Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvgz_Uvgz2Salary);
                
                default: return string.Empty;
            }
        }

        #endregion Private Methods

        #region Local Types

        private enum UvgzType
        {
            UVGZ1,
            UVGZ2
        }

        #endregion Local Types

        /// <summary>
        /// Called only from inside the DefineCalcPeriods loop, so the list is never empty, as
        /// HasDifferentCodes needs for First. Example: with codes A, B, A, index 0 is not last
        /// because A recurs at 2, while indexes 1 and 2 are last.
        /// </summary>
        private bool IsLastPeriod(List<InsurancePeriod> insurancePeriods, int i)
        {
            //If InsuranceCode is the same, we need to check if we already have another period. UVGZ11 or UVGZ1L1
            if(!HasDifferentCodes(insurancePeriods))
            {
                return i == (insurancePeriods.Count - 1);
            }

            var insuranceCode = insurancePeriods[i].InsuranceCode;
            return HasNoMoreOfTheSameCode(insurancePeriods, i, insuranceCode);
        }

        /// <summary>
        /// Scans forward only; earlier periods with the same code do not matter.
        /// </summary>
        private bool HasNoMoreOfTheSameCode(List<InsurancePeriod> insurancePeriods, int i, string code)
        {
            for (int x = i + 1; x < insurancePeriods.Count; x++)
            {
                if (insurancePeriods[x].InsuranceCode == code)
                {
                    return false;
                }
            }
            return true;
        }

        private bool HasDifferentCodes(List<InsurancePeriod> insurancePeriods)
        {
            var firstCode = insurancePeriods.First().InsuranceCode;

            foreach (var insurancePeriod in insurancePeriods)
            {
                if (insurancePeriod.InsuranceCode != firstCode)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
