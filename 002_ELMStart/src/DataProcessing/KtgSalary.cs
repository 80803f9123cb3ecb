/*
 * Turns each person's filtered deductions into KTG/AMC salary entries, one per insurance period.
 * DefinePeriods runs a pass for each KtgType: it keeps the deduction rows that
 * MapDeductionCodeToKTGType assigns to that type, sets per-type calculation ranges and may append
 * one post-payment period. All passes are then merged, sorted by start date and given a final
 * calculation pass. The fields myKtgType and finalTreatment carry the current pass into
 * DefinePostPaymentPeriod and DefineCalcPeriods. Do writes one entry per period into KtgTotals and
 * the tag counter, which DoTotals, DoInstitutions and DoJobs report afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ELMStart.DataProcessing.Totals;
using ELMStart.ELM;
using ELMStart.Enum;
using ELMStart.Helper;
using ELMStart.Model;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// Process KTG/IGM/AIG salary declarations
    /// </summary>
    class KtgSalary : DataProcessingBase
    {
        /// <summary>
        /// Salary type parameter whose whole-year sum must be positive before a post-payment period
        /// is considered.
        /// </summary>
        private const int CompareSalaryParamId = ElmParameter.Sat_HasPostPayment;

        private KtgTotals totals;
        /// <summary>
        /// Type of the pass DefinePeriods is running; DefinePostPaymentPeriod reads it to pick
        /// matching deduction rows.
        /// </summary>
        private KtgType myKtgType;
        /// <summary>
        /// False during each per-type pass and true for the pass over the merged list; switches
        /// DefineCalcPeriods between its two modes.
        /// </summary>
        private bool finalTreatment;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sd">Data.SalaryDeclaration</param>
        public KtgSalary(SalaryDeclarationType sd, FilterData filter) : base (sd, filter)
        {
            InsuType = 5;
            NumberOfSalaryTags = 0;

            totals = new KtgTotals (SD);
        } // constructor

        /// <summary>
        /// Process one person
        /// </summary>
        /// <param name="rowCnt">current person</param>
        public override void Do(int rowCnt, string pid)
        {
            
            this.Pid = pid;

            this.InsurancePeriods.Clear();
            FilterPersonDeduction();
            DefinePeriods();
            if (this.InsurancePeriods.Count > 0)
            {
                int cnt = 0;
                // One slot per period, including any post-payment period; every slot is filled,
                // since DoOnePeriod writes an entry for each period.
                SD.Company.Staff[rowCnt].KTGAMCSalaries = new KTGAMCSalaryType[InsurancePeriods.Count];
                foreach (InsurancePeriod period in this.InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, cnt);
                    cnt++;
                }
            }
        } // Do

        /// <summary>
        /// Do totals
        /// </summary>
        public override void DoTotals()
        {
            totals.DoTotals();
            DoSalaryTags();
        } // DoTotals

        /// <summary>
        /// Do counter (NumberOfSalaryTags)
        /// </summary>
        public override void DoSalaryTags()
        {
            this.SD.Company.SalaryCounters.NumberOfKTGAMCSalaryTags = this.NumberOfSalaryTags;
            this.SD.Company.SalaryCounters.NumberOfKTGAMCSalaryTagsSpecified = true;
        } // DoSalaryTags

        /// <summary>
        /// Do all institutions
        /// </summary>
        public GenericCustomerIdentificationMultiType[] DoInstitutions()
        {
            return totals.DoInstitutions();
        } // DoInstitutions

        /// <summary>
        /// Do all jobs
        /// </summary>
        public ControlsMultiType[] DoJobs()
        {
            return totals.DoJobs();
        } // DoJobs

        #region private

        /// <summary>
        /// define "official" periods used for calculations
        /// this is necessary due to official rules which say, that a month must be totally insured:
        ///     - periods devided by pay-events will be extended to full months
        /// </summary>
        protected override void DefineCalcPeriods()
        {
            // In non-final mode each period's range spans its whole first and last month, and the
            // previous period's end is pulled back to the day before this period's month start.
            // Example: 15 Jan–10 Mar and 11 Mar–31 Dec become 1 Jan–28 Feb and 1 Mar–31 Dec, so
            // March counts only for the second period. Final mode recomputes the starts, keeps the
            // ends from the per-type pass and stretches the last entry to the year end.
            for (int i = 0; i < InsurancePeriods.Count; i++)
            {
                // Post-payment periods keep the calculation range set in DefinePostPaymentPeriod.
                if (InsurancePeriods[i].IsPostPayment) continue;
                bool firstPeriod = i == 0 ? true : false;
                bool lastPeriod = i == InsurancePeriods.Count - 1 ? true : false;
                InsurancePeriods[i].From_Calc = new DateTime(InsurancePeriods[i].From.Year, InsurancePeriods[i].From.Month, 1);
                // The final pass keeps the calculation ends of the per-type pass.
                if (!finalTreatment)
                {
                    InsurancePeriods[i].To_Calc = new DateTime(InsurancePeriods[i].To.Year, InsurancePeriods[i].To.Month, DateTime.DaysInMonth(InsurancePeriods[i].To.Year, InsurancePeriods[i].To.Month));
                }
                if (!firstPeriod && !finalTreatment)
                {
                    // The previous period is trimmed only in the per-type pass, where all periods
                    // share one type; the merged final list interleaves both types and is not
                    // trimmed.
                    InsurancePeriods[i - 1].To_Calc = InsurancePeriods[i].From_Calc.AddDays(-1);
                }
                if (lastPeriod && finalTreatment)
                {
                    // In the final pass, the latest-starting period's calculation range runs to
                    // the year end.
                    InsurancePeriods[i].To_Calc = Program.ELMMain.YearEnd;
                }
            }
        } // CalcPeriods

        /// <summary>
        /// Process one period
        /// </summary>
        /// <param name="rowCnt">Current person</param>
        /// <param name="period">Period as time period</param>
        /// <param name="periodCounter">Current period of an employee</param>
        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            KTGAMCSalaryType ktgSalary = new KTGAMCSalaryType();
            DataRow institutionRow = Tools.GetInstitutionFromDeduction(DB, period.DeductionCode);
            // The institution reference comes from the CodeDescDe column of the institution linked
            // to the deduction code.
            ktgSalary.institutionIDRef = Tools.BuildID(institutionRow["CodeDescDe"].ToString());
            ktgSalary.AccountingTime = new TimePeriodType();
            ktgSalary.AccountingTime.from = period.From;
            ktgSalary.AccountingTime.until = period.To;
            ktgSalary.KTGAMCCode = period.InsuranceCode;
            // The reference salary is summed for every period, insured or not, over the
            // calculation range, while the entry reports the From/To range.
            ktgSalary.ReferenceAHVAVSSalary = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.KTG_ReferenceSalarySalaryTypes), period.From_Calc, period.To_Calc));


            // For insured codes, the contributory salary uses the Lohn1 or Lohn2 types chosen by
            // deduction code, and an unlisted code leaves it unset. Uninsured codes get an
            // explicit zero.
            if (IsInsured(ktgSalary.KTGAMCCode))
            {
                string elmParamKey = GetElmParamKey(period);

                if (!string.IsNullOrEmpty(elmParamKey))
                {
                    ktgSalary.KTGAMCContributorySalary = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, Pid, elmParamKey, period.From_Calc, period.To_Calc));
                }
            }
            else
            {
                ktgSalary.KTGAMCContributorySalary = Tools.Cvt2DecimalForm(decimal.Zero);
            }
            // Gender counts as male only when the Gender field equals the male enum value as a
            // string; any other value, including null, is totalled as female.
            int genID = Tools.GetPerson(DB, Pid).Field<string>("Gender") == Convert.ToString((int)PersonGenderEnum.MALE) ? (int)PersonGenderEnum.MALE : (int)PersonGenderEnum.FEMALE;
            totals.AddTotals(ktgSalary, period.DeductionCode, genID);
            // Every period adds a tag, whatever its amounts.
            NumberOfSalaryTags++;
            SD.Company.Staff[rowCnt].KTGAMCSalaries[periodCounter] = ktgSalary;
        } // DoOnePeriod

        protected override void DefinePeriods()
        {
            // Collects the periods of all per-type passes, since InsurancePeriods is cleared at
            // the start of each pass.
            List<InsurancePeriod> transPeriods = new List<InsurancePeriod>();
            foreach (KtgType ktgType in System.Enum.GetValues(typeof(KtgType)))
            {
                myKtgType = ktgType;
                InsurancePeriods.Clear();

                foreach (DataRow fpd in FilterPersonDeductions)
                {
                    DateTime dtFrom = Tools.GetRowDateMax(fpd, "ValidFrom");
                    DateTime dtTo = Tools.GetRowDateMax(fpd, "ValidTo");
                    // A null result drops the row. Rows of the other type are built here too but
                    // are discarded by the type check below.
                    InsurancePeriod trans = PeriodHdlr.DefinePeriodInsurance( dtFrom, dtTo, true);
                    if (trans != null)
                    {
                        trans.DeductionCode = fpd.Field<string>("Code");
                        if(MapDeductionCodeToKTGType(trans.DeductionCode) == myKtgType)
                        {
                            trans.InsuranceCode = fpd.Field<string>("InCode");
                            InsurancePeriods.Add(trans);
                        }
                        
                    }
                }

                finalTreatment = false;
                // Per-type calculation ranges are set before the post-payment check, which needs
                // the first period's From_Calc.
                DefineCalcPeriods();
                string[] satList;
                // KTG1 passes look for post-payments in the Lohn1 salary types, KTG2 passes in the
                // Lohn2 types.
                if(myKtgType == KtgType.KTG1)
                {
                    satList = new string[] { Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.KTG_Lohn1SalaryTypes) };
                } else
                {
                    satList = new string[] { Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.KTG_Lohn2SalaryTypes) };
                }
                
                DefinePostPaymentPeriod(DefinePostPaymentsSalaryTypes(satList));

                foreach (InsurancePeriod iPeriod in InsurancePeriods)
                {
                    transPeriods.Add(iPeriod);
                }
            }
            InsurancePeriods.Clear();
            // Sorting by From puts the periods of both types in date order, so the final
            // DefineCalcPeriods pass treats the latest-starting one as last.
            transPeriods.Sort(delegate (InsurancePeriod x, InsurancePeriod y)
            {
                return x.From.CompareTo(y.From); });
            

            // The merged list replaces the property's list object, and the final pass then runs
            // with finalTreatment set.
            InsurancePeriods = transPeriods;
            finalTreatment = true;
            DefineCalcPeriods();
        }

        enum KtgType { KTG1, KTG2};

        /// <summary>
        /// Adds at most one post-payment period, covering the start of the year before the first
        /// insured month. Example: with YearStart 1 Jan and a first From_Calc of 1 Apr, the range
        /// is 1 Jan–31 Mar; with no periods, the range is the whole year.
        /// </summary>
        protected override void DefinePostPaymentPeriod(string satList)
        {
            InsurancePeriods.OrderBy(x => x.From);

            
            // A first period starting on the first day of the year leaves nothing before it, so no
            // post-payment period is added.
            if (InsurancePeriods.Count > 0 && InsurancePeriods.First().From == Program.ELMMain.YearStart)
            {
                return;
            }

            DateTime from_PostPayment = Program.ELMMain.YearStart;
            DateTime to_PostPayment = this.InsurancePeriods.Count == 0 ? Program.ELMMain.YearEnd : this.InsurancePeriods.First().From_Calc.AddDays(-1);
            // Both conditions are required: a positive whole-year sum of the comparison salary
            // types, and at least one salary row of the pass's types inside the range.
            if (Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(CompareSalaryParamId), Program.ELMMain.YearStart, Program.ELMMain.YearEnd) > 0 && PostPaymentExists(satList, from_PostPayment, to_PostPayment))
            {
                InsurancePeriod postPaymentPeriod = new InsurancePeriod();
                postPaymentPeriod.From_Calc = from_PostPayment;
                postPaymentPeriod.To_Calc = to_PostPayment;

                // Latest-ending rows come first, so the row taken is the most recent one of this
                // pass's type that ended before the year started; if none qualifies, no period is
                // added.
                List<DataRow> rows = FilterPersonDeductions.OrderByDescending(x => Tools.GetRowDateMax(x, "ValidTo")).ToList();
                foreach (DataRow fpd in rows)
                {
                    if (MapDeductionCodeToKTGType(fpd.Field<string>("Code")) == myKtgType && Tools.GetRowDateMax(fpd, "ValidTo") < Program.ELMMain.YearStart )
                    {
                        postPaymentPeriod.From = fpd.Field<DateTime>("ValidFrom");
                        //limit date to one year ago. Otherwise could lead to validation problems regarding date range.
                        if (DateTime.Compare(postPaymentPeriod.From, Program.ELMMain.YearStart.AddYears(-1)) < 0)
                        {
                            // Example: with YearStart 1 Jan, a ValidFrom three years earlier
                            // becomes 1 Jan of the previous year.
                            postPaymentPeriod.From = Program.ELMMain.YearStart.AddYears(-1);
                        }
                        // The reported To stays at the row's ValidTo, which lies before YearStart,
                        // while the calculation range set above lies within the current year.
                        postPaymentPeriod.To = fpd.Field<DateTime>("ValidTo");
                        postPaymentPeriod.InsuranceCode = fpd.Field<string>("InCode");
                        postPaymentPeriod.DeductionCode = fpd.Field<string>("Code");
                        postPaymentPeriod.IsPostPayment = true;
                        InsurancePeriods.Add(postPaymentPeriod);
                        // Returns after the first match, so each pass adds only one post-payment
                        // period.
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// True when any salary row of the given types falls in the range, even if the amounts sum
        /// to zero.
        /// </summary>
        private bool PostPaymentExists(string satList, DateTime from_PostPayment, DateTime to_PostPayment)
        {
            List<decimal> vals = Tools.GetSalaryListForPeriod(DB, Pid, satList, from_PostPayment, to_PostPayment);
            return vals.Count > 0;
        }

        /// <summary>
        /// Codes outside both lists fall to KTG1, so rows with any other code are handled in the
        /// KTG1 pass.
        /// </summary>
        private KtgType MapDeductionCodeToKTGType(string deductionCode)
        {
            switch(deductionCode)
            {
                case "KTG11":
                case "IJM11":
                case "AIG11":
                    return KtgType.KTG1;
                case "KTG12":
                case "IJM12":
                case "AIG12":
                    return KtgType.KTG2;
                default:
                    return KtgType.KTG1;
            }
        }

        /// <summary>
        /// Mirrors the code lists of MapDeductionCodeToKTGType. Codes that the mapping sends to
        /// KTG1 by default get an empty key here, which leaves the contributory salary unset.
        /// </summary>
        private string GetElmParamKey(InsurancePeriod period)
        {
            switch (period.DeductionCode)
            {
                case "KTG11":
                case "IJM11":
                case "AIG11":
                    return Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.KTG_Lohn1SalaryTypes);
                case "KTG12":
                case "IJM12":
                case "AIG12":
                    return Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.KTG_Lohn2SalaryTypes);
                default:
                    return string.Empty;
            }
        }

        #endregion private
    } // class
} // ns
