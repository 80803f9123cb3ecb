/*
 * Turns each person's filtered deductions into FAK/CAF salary entries, one candidate per
 * deduction-and-workplace period. DefinePeriods first merges the person's Pwp rows into per-canton
 * workplace periods and intersects every non-Fugzs deduction period with them. It then lets the
 * base class add calculation ranges and post-payment periods. Do allocates one array slot per
 * period, and DoOnePeriod fills a slot only when the period has a nonzero Lohn1 sum, feeding each
 * entry into the shared FakTotals and the tag counter. DoTotals, DoInstitutions and DoJobs read
 * what the per-person calls accumulated, so they belong after every person has been processed.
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
    /// Process FAK salary (Familienausgleichskasse) declarations
    /// </summary>
    class FakSalary : DataProcessingBase
    {
        /// <summary>
        /// Per-canton workplace periods of the current person; DefineWorkplacePeriods rebuilds them
        /// on each DefinePeriods call, and they are read only while deduction periods are being
        /// split.
        /// </summary>
        private List<InsurancePeriod> workplacePeriods;
        /// <summary>
        /// Accumulates every emitted salary entry across all persons; DoTotals, DoInstitutions and
        /// DoJobs report from it.
        /// </summary>
        private FakTotals totals;

        #region public

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sd">Data.SalaryDeclaration</param>
        public FakSalary(SalaryDeclarationType sd, FilterData filter) : base (sd, filter)
        {
            InsuType = 2;
            workplacePeriods = new List<InsurancePeriod> ();

            this.totals = new FakTotals (sd);
        } // FakSalary

        /// <summary>
        /// Do one person
        /// </summary>
        /// <param name="rowCnt">Current person</param>
        /// <param name="pid"></param>
        public override void Do(int rowCnt, string pid)
        {
            this.Pid = pid;

            // Loads this person's deduction rows into FilterPersonDeductions, which DefinePeriods
            // reads, so this call must come before DefinePeriods.
            FilterPersonDeduction();

            //Reset/Clear for each person
            InsurancePeriods.Clear();

            DefinePeriods();
            if (InsurancePeriods.Count > 0)
            {
                // Snapshot of the global tag counter, taken so the array allocated below can be
                // dropped again when no period of this person adds a tag.
                uint savedSalaryTagCount = this.NumberOfSalaryTags;
                SD.Company.Staff[rowCnt].FAKCAFSalaries = new FAKCAFSalaryType[InsurancePeriods.Count];
                int cnt = 0;

                foreach (InsurancePeriod period in this.InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, cnt);
                    cnt++;
                }
                // Equal counts mean every period had a zero Lohn1 sum, so the person gets no
                // FAK/CAF element; when only some periods are skipped, their slots stay null in
                // the array.
                if (savedSalaryTagCount == this.NumberOfSalaryTags)
                    SD.Company.Staff[rowCnt].FAKCAFSalaries = null;
            }
        } // Do

        /// <summary>
        /// Finalizes the accumulated totals first and then writes the tag count into the company's
        /// salary counters.
        /// </summary>
        public override void DoTotals()
        {
            this.totals.DoTotals();
            DoSalaryTags();
        } // DoTotals

        /// <summary>
        /// Do counter (NumberOfSalaryTags)
        /// </summary>
        public override void DoSalaryTags()
        {
            // The Specified flag is set together with the value so that the serializer emits the
            // counter even when it is zero.
            this.SD.Company.SalaryCounters.NumberOfFAKCAFSalaryTags = this.NumberOfSalaryTags;
            this.SD.Company.SalaryCounters.NumberOfFAKCAFSalaryTagsSpecified = true;
        } // DoSalaryTags

        public FAKCAFCustomerIdentificationType[] DoInstitutions()
        {
            return this.totals.DoInstitutions();
        } // DoInstitutions

        public ControlsMultiType[] DoJobs()
        {
            return this.totals.DoJobs();
        } // DoJobs

        #endregion public

        #region private

        /// <summary>
        /// Sums the Lohn1 salary types over the period's calculation range (From_Calc to To_Calc),
        /// while the entry itself reports From/To. A zero sum yields no entry, no tag and no
        /// totals.
        /// </summary>
        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            decimal value_Pay = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, this.Pid, Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.FAK_Lohn1SalaryTypes), period.From_Calc, period.To_Calc));
            if(value_Pay == 0)
            {
                return;
            }

            NumberOfSalaryTags ++;
            FAKCAFSalaryType fakSalary = new FAKCAFSalaryType();
            DataRow institutionRow = Tools.GetInstitutionFromDeduction(DB, period.DeductionCode);
            // The institution reference is built from the VersNum column of the institution linked
            // to the deduction code. The workplace canton below comes from that row's KtFak
            // column, not from the canton stored on the period.
            fakSalary.institutionIDRef = Tools.BuildID(institutionRow["VersNum"].ToString());
            fakSalary.FAKCAFPeriod = new TimePeriodType();
            fakSalary.FAKCAFPeriod.from = period.From;
            fakSalary.FAKCAFPeriod.until = period.To;
            fakSalary.FAKCAFWorkplaceCanton = Tools.GetKantonAndEx(institutionRow.Field<string>("KtFak"));
            fakSalary.FAKCAFContributorySalary = value_Pay;
            // The Lohn2 sum over the same calculation range becomes the family income supplement;
            // when it is zero, the supplement element stays null and is left out.
            decimal value_Supp = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(DB, this.Pid, Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.FAK_Lohn2SalaryTypes), period.From_Calc, period.To_Calc));
            if (value_Supp != 0)
            {
                fakSalary.FAKCAFFamilyIncomeSupplement = new FAKCAFFamilyIncomeSupplementType();
                fakSalary.FAKCAFFamilyIncomeSupplement.Item = value_Supp;
            } // if

            // Only periods with a nonzero Lohn1 sum reach the totals, which are keyed by deduction
            // code.
            this.totals.AddTotals(fakSalary, period.DeductionCode);
            SD.Company.Staff[rowCnt].FAKCAFSalaries[periodCounter] = fakSalary;
        } // DoPeriod

        /// <summary>
        /// Builds InsurancePeriods by splitting each deduction period at workplace-canton
        /// boundaries. Example: a deduction from 1 Jan to 31 Dec, with workplace periods ZH 1
        /// Jan–30 Jun and BE 1 Jul–31 Dec, gives 1 Jan–30 Jun (ZH). dtFrom then moves to 1 Jul, and
        /// the second workplace period gives 1 Jul–31 Dec (BE).
        /// </summary>
        protected override void DefinePeriods()
        {
            DefineWorkplacePeriods();

            foreach (DataRow fpd in FilterPersonDeductions)
            {
                // Deduction rows of the Fugzs institution type produce no FAK/CAF period. A
                // non-numeric Type value makes Convert.ToInt32 throw.
                if (Convert.ToInt32(fpd["Type"].ToString()) == (int)InstiTypeEnum.Fugzs)
                {
                    continue;
                }
                DateTime dtFrom = Tools.GetRowDateMin(fpd, "ValidFrom");
                DateTime dtTo = Tools.GetRowDateMax(fpd, "ValidTo");
                string dedCode = fpd["Code"].ToString();
                // Rows for which the transmitter-year check returns false are skipped. The check
                // takes both dates by reference and may change them before the overlap test runs.
                if (PeriodHdlr.DefinePeriodTransmitterYear(ref dtFrom, ref dtTo, true))
                {
                    foreach (InsurancePeriod wpPeriod in this.workplacePeriods)
                    {
                        // Overlap test: the workplace period starts no later than the deduction
                        // ends and ends no earlier than the deduction starts.
                        if (DateTime.Compare(wpPeriod.From, dtTo) <= 0 && DateTime.Compare(wpPeriod.To, dtFrom) >= 0)
                        {
                            // The deduction runs past the end of this workplace period, so the
                            // part up to that end is emitted and dtFrom advances to the next day;
                            // later workplace periods then see only the remainder.
                            if (DateTime.Compare(dtFrom, wpPeriod.To) <= 0 && DateTime.Compare(dtTo, wpPeriod.To) > 0)
                            {
                                InsurancePeriod transPeriod = new InsurancePeriod();
                                transPeriod.From = dtFrom;
                                transPeriod.To = wpPeriod.To;
                                transPeriod.Canton = wpPeriod.Canton;
                                transPeriod.DeductionCode = dedCode;
                                InsurancePeriods.Add(transPeriod);
                                dtFrom = wpPeriod.To;
                                dtFrom = dtFrom.AddDays(1);
                            }
                            else
                            {
                                // The deduction ends inside this workplace period, so the rest
                                // from dtFrom to dtTo is emitted in full.
                                InsurancePeriod transPeriod = new InsurancePeriod();
                                transPeriod.From = dtFrom;
                                transPeriod.To = dtTo;
                                transPeriod.Canton = wpPeriod.Canton;
                                transPeriod.DeductionCode = dedCode;
                                InsurancePeriods.Add(transPeriod);
                            }
                        }
                    }
                }
            }
            // Calculation ranges must exist before the post-payment step runs. That step receives
            // the Lohn1 and Lohn2 salary type lists, combined by DefinePostPaymentsSalaryTypes.
            DefineCalcPeriods();

            string[] satList = { Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.FAK_Lohn1SalaryTypes), Program.ELMMain.Prm.GetValue((int)ElmParamIdEnum.FAK_Lohn2SalaryTypes) };
            DefinePostPaymentPeriod(DefinePostPaymentsSalaryTypes(satList));
        }

        /// <summary>
        /// Collect the workplace canton periods of the employee
        /// </summary>
        private void DefineWorkplacePeriods()
        {
            // Cleared first because the list is a field still holding the previous person's
            // periods.
            this.workplacePeriods.Clear();
            // Rows are ordered by From so that consecutive rows of the same canton can be merged
            // in a single pass.
            var periods = from p in DB.Tbl("Pwp").AsEnumerable() where p.Field<string>("Pid") == this.Pid orderby p.Field<DateTime>("From") select p;
            string canton;
            string saveCanton = string.Empty;
            DateTime dtFrom;
            DateTime dtTo;
            DateTime dtSaveFrom = DateTime.MinValue;
            DateTime dtSaveTo = DateTime.MinValue;
            // cnt starts at 1 and grows with each accepted row, so cnt > 1 means at least one row
            // has been taken.
            int cnt = 1;

            foreach (DataRow p in periods)
            {
                dtFrom = Tools.GetRowDateMin(p, "From");
                dtTo = Tools.GetRowDateMax(p, "To");
                canton = p["Canton"].ToString();

                if (PeriodHdlr.DefinePeriodTransmitterYear(ref dtFrom, ref dtTo, true) == true)
                {
                    // A canton change closes the run collected so far, and MinValue in dtSaveFrom
                    // marks that the next accepted row opens a new run. Example: ZH Jan–Mar, ZH
                    // Apr–Jun and BE Jul–Dec yield ZH Jan–Jun and BE Jul–Dec.
                    if (cnt > 1 && string.Compare(canton, saveCanton) != 0)
                    {

                        InsurancePeriod workplacePeriod = new InsurancePeriod();
                        workplacePeriod.From = dtSaveFrom;
                        workplacePeriod.To = dtSaveTo;
                        workplacePeriod.Canton = saveCanton;
                        this.workplacePeriods.Add(workplacePeriod);
                        dtSaveFrom = DateTime.MinValue;
                    } // if canton has changed ...

                    if (DateTime.Compare(dtSaveFrom, DateTime.MinValue) == 0)
                        dtSaveFrom = dtFrom;

                    // The run's end always follows the latest accepted row, while its start stays
                    // at the run's first row.
                    dtSaveTo = dtTo;
                    saveCanton = canton;
                    cnt ++;
                } // if             
            } // foreach

            // last canton ...
            if (cnt > 1)
            {
                // The loop closes a run only on a canton change, so the final run is added here;
                // with no accepted rows, nothing is added.
                InsurancePeriod workplacePeriod = new InsurancePeriod();
                workplacePeriod.From = dtSaveFrom;
                workplacePeriod.To = dtSaveTo;
                workplacePeriod.Canton = saveCanton;
                this.workplacePeriods.Add(workplacePeriod);
            } // if
        } // DefineWorkplacePeriods
        #endregion private
    } // class
} // ns
