/*
 * Builds the AHV salary entries of each staff row in the salary declaration and adds every entry
 * it builds to a shared AhvTotals accumulator. Do sets Pid, loads that person's deduction rows and
 * has DefinePeriods turn them into insurance periods. Those periods are split at retirement and
 * get calculation ranges plus an optional post-payment period. DoOnePeriod then fills one array
 * slot per period with salary amounts summed over each calculation range. DoAHVASVEinAustritte is
 * a separate path that writes a zero-amount entry from entry and exit dates only. DoTotals,
 * DoInstitutions and DoJobs read the accumulated totals, so they reflect only the rows processed
 * before they are called.
 */
using ELMStart.DataProcessing.Totals;
using ELMStart.ELM;
using ELMStart.Enum;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.Properties;
using Swissdec.Elm.Viewgen.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ELMStart.DataProcessing
{
    /// <summary>
    /// One instance can process many staff rows in turn: Pid, FilterPersonDeductions and
    /// InsurancePeriods are overwritten per person, while totals and NumberOfSalaryTags keep
    /// growing across them.
    /// </summary>
    class AhvSalary : DataProcessingBase
    {
        /// <summary>
        /// Every salary entry built by either Do path is added here under a deduction code, and
        /// DoTotals, DoInstitutions and DoJobs read from it.
        /// </summary>
        private AhvTotals totals;

        public AhvSalary(SalaryDeclarationType sd, FilterData filter) : base(sd, filter)
        {
            this.totals = new AhvTotals(sd);
            // Makes FilterPersonDeduction keep only Ped rows whose InsuTypeRef equals 1; the base
            // default of 0 would select no rows at all.
            this.InsuType = 1;
        }

        public override void Do(int rowCnt, string pid)
        {
            // Pid must be set before FilterPersonDeduction and GetRetirementDate, which both read
            // it; the period list is cleared because it still holds the previous person's periods.
            this.Pid = pid;
            this.InsurancePeriods.Clear();

            // Define periods
            this.FilterPersonDeduction();
            // DefinePeriods also appends the post-payment period, if one applies, so that period
            // is included in the array size below.
            this.DefinePeriods();
            
            // Do AHV periods
            int periodCounter = 0;
            // With no periods the staff row's AHVAVSSalaries is left as it was and no tag is
            // counted.
            if (this.InsurancePeriods.Count > 0)
            {
                periodCounter = 0;
                // rowCnt indexes an existing Staff element; the array is sized first because
                // DoOnePeriod writes by index, so slot n holds the n-th period in list order.
                SD.Company.Staff[rowCnt].AHVAVSSalaries = new AHVAVSSalaryType[this.InsurancePeriods.Count];
                foreach (InsurancePeriod period in this.InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, periodCounter);
                    periodCounter += 1;
                }
            }
        }


        /// <summary>
        /// Reports only entry and exit events: dates are read straight from the database between
        /// Filter.ValidFrom and Filter.MessageTo, at most one entry with zero AHV and ALV amounts
        /// is written, and InsurancePeriods and Pid are not used.
        /// </summary>
        public void DoAHVASVEinAustritte(int rowCnt, string pid)
        {
            // The totals key depends on the UI language: DE gives "AHV", FR and IT give "AVS", and
            // any other language leaves it null when passed to AddTotals.
            string ahvDeductionCode = null;
            switch (Program.ELMMain.AppLanguage)
            {
                case Language.DE:
                    ahvDeductionCode = "AHV";
                    break;

                case Language.FR:
                case Language.IT:
                    ahvDeductionCode = "AVS";
                    break;
            }

            // Get entry and exit dates form employee
            List<DateTime> entryDates = Tools.GetEntryDatesForPeriod(this.DB, pid, Filter.ValidFrom, Filter.MessageTo);
            List<DateTime> exitDates = Tools.GetExitDatesForPeriod(this.DB, pid, Filter.ValidFrom, Filter.MessageTo);
            // Two or more entries or exits in the range are not resolved: after the message the
            // person's slot is nulled and nothing is counted or totalled, but the pid stays in
            // Filter.PersList.
            if (entryDates.Count > 1 || exitDates.Count > 1)
            {
                // Warn to tell that there are multiple entries or exits for the employee
                MessageBox.Show(MessageTexts.ErrorMultipleEmaDates, Strings.txtMultipleEma, MessageBoxButtons.OK, MessageBoxIcon.Error);
                SD.Company.Staff[rowCnt] = null;
                return;
            }

            // Set AHVAVS-Salary tags
            List<AHVAVSSalaryType> ahvSalaryList = new List<AHVAVSSalaryType>();
            // With both dates present, one entry carries both Entry and Withdrawal and the
            // accounting time runs from entry to exit; an entry on the 1st of month 3 and an exit
            // on the 30th of month 6 give exactly that range.
            if ((entryDates.Count > 0) && (exitDates.Count > 0))
            {
                DateTime entryDate = entryDates.First();
                DateTime exitDate = exitDates.First();
                // If the entry is after the exit, no tag is made, and the person is removed
                // further down.
                if (entryDate <= exitDate)
                {
                    AHVAVSSalaryType ahvSalary = new AHVAVSSalaryType
                    {
                        institutionIDRef = "#AHV-AVS",
                        DeclarationCategory = new AHVAVSDeclarationCategoryType
                        {
                            Entry = new DeclarationCategoryDetailBaseType
                            {
                                ValidAsOf = entryDate
                            },
                            Withdrawal = new DeclarationCategoryDetailBaseType
                            {
                                ValidAsOf = exitDate
                            }
                        },
                        AccountingTime = new TimePeriodType
                        {
                            from = entryDate,
                            until = exitDate
                        },
                        AHVAVSIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                        ALVACIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                    };
                    this.totals.AddTotals(ahvSalary, ahvDeductionCode);
                    ahvSalaryList.Add(ahvSalary);
                }
            }
            else if (entryDates.Count > 0)
            {
                DateTime entryDate = entryDates.First();
                AHVAVSSalaryType ahvSalary = new AHVAVSSalaryType
                {
                    institutionIDRef = "#AHV-AVS",
                    DeclarationCategory = new AHVAVSDeclarationCategoryType
                    {
                        Entry = new DeclarationCategoryDetailBaseType
                        {
                            ValidAsOf = entryDate
                        }
                    },
                    AccountingTime = new TimePeriodType
                    {
                        from = entryDate
                    },
                    AHVAVSIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                    ALVACIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                };
                // With an entry only, the range ends at the current clock time when the entry lies
                // in the past, otherwise at the entry date itself, so until is never before from.
                if (entryDate < DateTime.Now)
                {
                    ahvSalary.AccountingTime.until = DateTime.Now;
                }
                else
                {
                    ahvSalary.AccountingTime.until = entryDate;
                }
                this.totals.AddTotals(ahvSalary, ahvDeductionCode);
                ahvSalaryList.Add(ahvSalary);
            }
            else if (exitDates.Count > 0)
            {
                // With an exit only, the range starts at YearStart, so YearStart must already be
                // set when this runs.
                DateTime exitDate = exitDates.First();
                AHVAVSSalaryType ahvSalary = new AHVAVSSalaryType
                {
                    institutionIDRef = "#AHV-AVS",
                    DeclarationCategory = new AHVAVSDeclarationCategoryType
                    {
                        Withdrawal = new DeclarationCategoryDetailBaseType
                        {
                            ValidAsOf = exitDate
                        }
                    },
                    AccountingTime = new TimePeriodType
                    {
                        from = Program.ELMMain.YearStart,
                        until = exitDate
                    },
                    AHVAVSIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                    ALVACIncome = Tools.Cvt2DecimalForm(decimal.Zero),
                };
                this.totals.AddTotals(ahvSalary, ahvDeductionCode);
                ahvSalaryList.Add(ahvSalary);
            }

            // Add values to XML-ELM stream
            if (ahvSalaryList.Count > 0)
            {
                SD.Company.Staff[rowCnt].AHVAVSSalaries = ahvSalaryList.ToArray();
                NumberOfSalaryTags += (uint)ahvSalaryList.Count;
            }
            else
            {
                SD.Company.Staff[rowCnt] = null;
                Filter.PersList.RemovePerson(pid);
            }
        }

        public override void DoTotals()
        {
            // Totals are finalised first, then the tag counter gathered while processing rows is
            // written into the company salary counters together with its Specified flag.
            this.totals.DoTotals();
            this.DoSalaryTags();
        }

        public override void DoSalaryTags()
        {
            SD.Company.SalaryCounters.NumberOfAHVAVSSalaryTags = NumberOfSalaryTags;
            SD.Company.SalaryCounters.NumberOfAHVAVSSalaryTagsSpecified = true;
        }

        public AHVAVSCustomerIdentificationType[] DoInstitutions()
        {
            return this.totals.DoInstitutions();
        }

        public ControlsMultiType[] DoJobs()
        {
            return this.totals.DoJobs();
        }

        // Set AHV-Salary tags for one person and one period
        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            // Counted once per call, so NumberOfSalaryTags equals the number of periods processed
            // over all persons handled by this instance.
            NumberOfSalaryTags += 1;
            AHVAVSSalaryType ahvSalary = new AHVAVSSalaryType();
            // The institution reference is built from the CodeDescDe text of the institution row
            // linked to this period's deduction code.
            DataRow dr = Tools.GetInstitutionFromDeduction(this.DB, period.DeductionCode);
            ahvSalary.institutionIDRef = Tools.BuildID(dr["CodeDescDe"].ToString());
            ahvSalary.AccountingTime = new TimePeriodType();
            ahvSalary.AccountingTime.from = period.From;
            ahvSalary.AccountingTime.until = period.To;

            // Parameters
            ahvSalary.AHVAVSIncome = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AhvBase), period.From_Calc, period.To_Calc));
            ahvSalary.AHVAVSOpen = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AhvAllowance), period.From_Calc, period.To_Calc));
            // The optional amounts are flagged as specified only when non-zero; AHVAVSIncome and
            // ALVACIncome are set without any flag here.
            if (ahvSalary.AHVAVSOpen != decimal.Zero)
            {
                ahvSalary.AHVAVSOpenSpecified = true;
            }
            ahvSalary.ALVACIncome = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AlvBase), period.From_Calc, period.To_Calc));
            ahvSalary.ALVZACSIncome = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_Alv2Base), period.From_Calc, period.To_Calc));
            if (ahvSalary.ALVZACSIncome != decimal.Zero)
            {
                ahvSalary.ALVZACSIncomeSpecified = true;
            }
            ahvSalary.ALVACOpen = Tools.Cvt2DecimalForm(Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AlvAllowance), period.From_Calc, period.To_Calc));
            if (ahvSalary.ALVACOpen != decimal.Zero)
            {
                ahvSalary.ALVACOpenSpecified = true;
            }

            // The finished entry is added to the totals under this period's deduction code before
            // it is stored in its array slot.
            this.totals.AddTotals(ahvSalary, period.DeductionCode);
            SD.Company.Staff[rowCnt].AHVAVSSalaries[periodCounter] = ahvSalary;
        }

        /// <summary>
        /// Builds periods from the filtered deduction rows in their ValidFrom order and skips rows
        /// of type Fugzs; a period containing the person's retirement date is split in two, so
        /// amounts before and after retirement land in separate entries.
        /// </summary>
        protected override void DefinePeriods()
        {
            // Sequence of events: sequence of the persdedinsu
            foreach (DataRow dr in FilterPersonDeductions)
            {
                if (dr.Field<string>("Type") != Convert.ToString((int)InstiTypeEnum.Fugzs))
                {

                    // Init periodArray
                    InsurancePeriod insurancePeriod = PeriodHdlr.DefinePeriodInsurance(Tools.GetRowDateMax(dr, "ValidFrom"), Tools.GetRowDateMax(dr, "ValidTo"), true);
                    if (insurancePeriod != null)
                    {
                        string deductionCode = dr.Field<string>("Code");
                        string insuranceCode = dr.Field<string>("InCode");

                        // Retirement-data of the AHV period: Retirement date set on the valid-to date
                        DateTime dtRetTo = this.GetRetirementDate(deductionCode);

                        // The period is split only when the retirement date falls strictly inside
                        // it; a retirement date equal to From or To, or outside the period, leaves
                        // it whole.
                        if ((dtRetTo.CompareTo(insurancePeriod.From) > 0) && (dtRetTo.CompareTo(insurancePeriod.To) < 0))
                        {
                            // Period until retirement
                            InsurancePeriod ahvInsurancePeriod = new InsurancePeriod();
                            ahvInsurancePeriod.From = insurancePeriod.From;
                            // The first part ends on the last day of the retirement month: a
                            // retirement on the 14th of a 30-day month ends it on the 30th, and
                            // any remainder starts on the 1st of the next month.
                            ahvInsurancePeriod.To = new DateTime(dtRetTo.Year, dtRetTo.Month, DateTime.DaysInMonth(dtRetTo.Year, dtRetTo.Month));
                            ahvInsurancePeriod.InsuranceCode = insuranceCode;
                            ahvInsurancePeriod.DeductionCode = deductionCode;
                            // When the period ends within the retirement month, the continue below
                            // keeps only this first part; otherwise the original period object is
                            // moved to start after it and added further down with the same codes.
                            InsurancePeriods.Add(ahvInsurancePeriod);

                            // Check if there is another period after the retiremend date
                            if (insurancePeriod.To > ahvInsurancePeriod.To)
                            {
                                // Period after retirement
                                insurancePeriod.From = ahvInsurancePeriod.To.AddDays(1);
                            }
                            else
                            {
                                // Go on with the next row if this row's last period is reached
                                continue;
                            }
                        }

                        // Save period
                        insurancePeriod.InsuranceCode = insuranceCode;
                        insurancePeriod.DeductionCode = deductionCode;
                        InsurancePeriods.Add(insurancePeriod);
                    }
                }
            }

            // Define and Add CalcPeriods
            DefineCalcPeriods();

            // Define and Add PostPayment
            string AHVAVSIncomeSatLists = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AhvBase);
            string AHVAVSOpenSatLists = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_AhvAlv_AhvAllowance);
            string allSatLists = this.DefinePostPaymentsSalaryTypes(new string[] { AHVAVSIncomeSatLists, AHVAVSOpenSatLists });
            DefinePostPaymentPeriod(allSatLists);
        }

        /// <summary>
        /// The retirement date is the birthday plus the deduction's withdrawal age for the person's
        /// gender, and any gender value other than the male code uses the F column. For example, an
        /// age of 65 gives the same day and month 65 years after birth. An empty Birthday or age
        /// field makes Convert throw a FormatException.
        /// </summary>
        private DateTime GetRetirementDate(string deductionCode)
        {
            DataRow pr = Tools.GetPerson(DB, Pid);
            bool isMale = pr["Gender"].ToString() == Convert.ToString((int)PersonGenderEnum.MALE);
            DateTime dateOfBirth = Convert.ToDateTime(pr["Birthday"].ToString());
            DataRow dr = Tools.GetDeduction(DB, deductionCode);
            int retirementAge = 0;
            if (isMale)
            {
                retirementAge = Convert.ToInt32(dr["MAgeAtWthdrw"].ToString());
            }
            else
            {
                retirementAge = Convert.ToInt32(dr["FAgeAtWthdrw"].ToString());
            }
            return dateOfBirth.AddYears(retirementAge);
        }
    }
}
