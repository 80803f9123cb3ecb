using ELMStart.ELM;
using ELMStart.Enum;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.DataProcessing.Totals;
using System;
using System.Data;
using System.Linq;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// Represents the UvgSalary call type
    /// </summary>
    class UvgSalary : DataProcessingBase
    {
        /// <summary>
        /// Class constructor, which initialises the totals handler
        /// </summary>
        /// <param name="sd">the SalaryDeclarationType for the current ELM document, which will be filled by the class methods</param>
        /// <param name="filter">the filter data for current ELM mandate</param>
        public UvgSalary(SalaryDeclarationType sd, FilterData filter)
            : base(sd, filter)
        {
            // InsuType 3 selects the accident-insurance kind for the shared base processing; the
            // totals handler writes into the same declaration as this class.
            Totals = new UvgTotals(sd);
            InsuType = 3;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the reference to the uvg totals class
        /// </summary>
        public UvgTotals Totals { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialises the class fields and executes all processing step in right oder
        /// </summary>
        /// <param name="rowCnt">the current staff row in elm declaration</param>
        /// <param name="pid">the person identifier</param>
        public override void Do(int rowCnt, string pid)
        {
            Pid = pid;
            // Periods from the previous person must be cleared first, otherwise they would be
            // emitted again under this staff row.
            InsurancePeriods.Clear();
            FilterPersonDeduction();
            DefinePeriods();
            // A person with no insurance period gets no salary array at all, so the element stays
            // absent rather than empty.
            if (InsurancePeriods.Count > 0)
            {
                int periodCounter = 0;
                // The array is sized to the period count before filling, and DoOnePeriod writes by
                // index, so periodCounter must run from zero in step with the loop.
                SD.Company.Staff[rowCnt].UVGLAASalaries = new UVGLAASalaryType[InsurancePeriods.Count];
                foreach (var period in InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, periodCounter);
                    periodCounter += 1;
                }
            }
        }

        /// <summary>
        /// Executes the totals and salary tags methods.
        /// </summary>
        public override void DoTotals()
        {
            // Totals are built before the tag counter is written; both read state gathered over
            // all earlier Do calls, so this must run after every person is processed.
            Totals.DoTotals();
            DoSalaryTags();
        }

        /// <summary>
        /// Totals the number of salary tags.
        /// </summary>
        public override void DoSalaryTags()
        {
            SD.Company.SalaryCounters.NumberOfUVGLAASalaryTags = NumberOfSalaryTags;
            SD.Company.SalaryCounters.NumberOfUVGLAASalaryTagsSpecified = true;
        }

        /// <summary>
        /// Gets the institutions for the ELM declaration jobs element.
        /// </summary>
        /// <returns>generic customer list</returns>
        public GenericCustomerIdentificationMultiType[] DoInstitutions()
        {
            return Totals.DoInstitutions();
        }

        /// <summary>
        /// Gets the job counters for the ELM declaration jobs element.
        /// </summary>
        /// <returns>the job control list</returns>
        public ControlsMultiType[] DoJobs()
        {
            return Totals.DoJobs();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Does the amount processing for a single period.
        /// </summary>
        /// <param name="rowCnt">the current staff row in elm declaration</param>
        /// <param name="period">the insurance period information to process</param>
        /// <param name="periodCounter">the period counter for the share array</param>
        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            // The tag count rises for every period, insured or not, while only insured periods
            // reach the company totals.
            ++NumberOfSalaryTags;
            UVGLAASalaryType uvgLaaSal = new UVGLAASalaryType();
            var institution = Tools.GetInstitutionFromDeduction(DB, period.DeductionCode);

            uvgLaaSal.institutionIDRef = Tools.BuildID(institution["CodeDescDe"].ToString());
            uvgLaaSal.AccountingTime = new TimePeriodType();
            uvgLaaSal.AccountingTime.from = period.From;
            uvgLaaSal.AccountingTime.until = period.To;
            uvgLaaSal.UVGLAACode = period.InsuranceCode;

            // Amounts are summed over the calculation range (From_Calc to To_Calc), which can
            // differ from the reported accounting period From to To.
            decimal valueGross = Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_GrossIncome), period.From_Calc, period.To_Calc);
            uvgLaaSal.UVGLAAGrossSalary = Tools.Cvt2DecimalForm(valueGross);
            decimal valueBase = Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_Base), period.From_Calc, period.To_Calc);
            uvgLaaSal.UVGLAABaseSalary = Tools.Cvt2DecimalForm(valueBase);
            decimal valueContr = Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_Salary), period.From_Calc, period.To_Calc);
            uvgLaaSal.UVGLAAContributorySalary = Tools.Cvt2DecimalForm(valueContr);

            var person = Tools.GetPerson(DB, Pid);
            // Gender is compared as text against the code 1001; any other value, including an
            // empty one, counts as not male.
            bool isMale = person["Gender"].ToString() == Convert.ToString((int)PersonGenderEnum.MALE);

            if (IsInsured(period.InsuranceCode))
            {
                Totals.AddTotals(uvgLaaSal, period.DeductionCode, isMale, period.From, period.To);
            }
            SD.Company.Staff[rowCnt].UVGLAASalaries[periodCounter] = uvgLaaSal;
        }

        /// <summary>
        /// Defines the periods for salary declaration
        /// </summary>
        protected override void DefinePeriods()
        {
            // Each deduction row yields at most one period; rows for which no period is defined
            // are skipped.
            foreach (DataRow row in FilterPersonDeductions)
            {
                DateTime start = Tools.GetRowDateMax(row, "ValidFrom");
                DateTime end = Tools.GetRowDateMax(row, "ValidTo");

                var per = PeriodHdlr.DefinePeriodInsurance(start, end, true);
                if (per != null)
                {
                    per.InsuranceCode = row.Field<string>("InCode");
                    per.DeductionCode = row.Field<string>("Code");
                    InsurancePeriods.Add(per);
                }
            }

            // Calculation ranges are derived only after all insurance periods are collected, and
            // post-payment periods are added after that.
            DefineCalcPeriods();

            string[] types = new string[3];
            // These three salary types must match the ones summed per period in DoOnePeriod, so
            // post payments for the same amounts are caught.
            types[0] = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_Base); //base salary
            types[1] = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_GrossIncome); //gross
            types[2] = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Uvg_Salary); //contrSalary

            DefinePostPaymentPeriod(DefinePostPaymentsSalaryTypes(types));
        }
        #endregion
    }
}
