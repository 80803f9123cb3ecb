/*
 * Holds the state shared by the insurance-specific processors and the period logic they reuse. A
 * subclass sets Pid and InsuType, calls FilterPersonDeduction to load that person's Ped rows, and
 * builds InsurancePeriods in DefinePeriods. It can then call DefineCalcPeriods and
 * DefinePostPaymentPeriod, whose results DoOnePeriod reads. DB comes from the global program
 * object at construction, and NumberOfSalaryTags accumulates across every person an instance
 * handles.
 */
using ELMStart.ELM;
using ELMStart.Helper;
using ELMStart.Model;
using Swissdec.Elm.Viewgen.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELMStart.DataProcessing
{
    public abstract class DataProcessingBase
    {
        /// <summary>
        /// Every property gets a default here; with Pid empty and InsuType 0, FilterPersonDeduction
        /// loads nothing until a subclass sets both.
        /// </summary>
        public DataProcessingBase(SalaryDeclarationType sd, FilterData filter)
        {
            this.DB = Program.ELMMain.DB;
            this.Filter = filter;
            this.SD = sd;
            this.IsInit = false;
            this.Pid = string.Empty;
            this.InsuType = 0;
            this.NumberOfSalaryTags = 0;
            this.FilterPersonDeductions = new List<DataRow>();
            this.InsurancePeriods = new List<InsurancePeriod>();
            this.PeriodHdlr = new PeriodHandling();
        }
        protected Database.IDataAccess DB { get; set; }

        protected FilterData Filter { get; set; }

        protected SalaryDeclarationType SD { get; set; }

        protected bool IsInit { get; set; }

        protected int InsuType { get; set; }

        protected string Pid { get; set; }

        protected List<DataRow> FilterPersonDeductions { get; set; }

        protected List<InsurancePeriod> InsurancePeriods { get; set; }

        protected PeriodHandling PeriodHdlr { get; set; }

        /// <summary>
        /// Not reset per person: it keeps counting across every call on the same instance.
        /// </summary>
        protected uint NumberOfSalaryTags { get; set; }

        public abstract void Do(int rowCnt, string pid);

        public abstract void DoTotals();

        public abstract void DoSalaryTags();

        protected abstract void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter);

        protected abstract void DefinePeriods();
        /// <summary>
        /// Reads the second character of the code: "0" there means not insured and anything else
        /// means insured, while null or empty returns false. The code needs at least two
        /// characters; for example "10" gives false and "11" gives true.
        /// </summary>
        public static bool IsInsured(string insuranceCode)
        {
            if (String.IsNullOrEmpty(insuranceCode))
            {
                return false;
            }
            else
            {
                if (!insuranceCode.Substring(1, 1).Equals("0"))
                {
                    return true;
                }
            }
            return false;
        }

        // Define calculation periods
        protected virtual void DefineCalcPeriods()
        {
            for (int periodCounter = 0; periodCounter < InsurancePeriods.Count; periodCounter++)
            {
                bool isFirst = periodCounter == 0;
                bool isLast = periodCounter == InsurancePeriods.Count - 1;

                // Calc-From is set on the month of From-period
                InsurancePeriods[periodCounter].From_Calc = new DateTime(InsurancePeriods[periodCounter].From.Year, InsurancePeriods[periodCounter].From.Month, 1);

                // Calc-To of the period before is then the calc-From date of the current period
                if (!isFirst)
                {
                    InsurancePeriods[periodCounter - 1].To_Calc = InsurancePeriods[periodCounter].From_Calc.AddDays(-1);
                }

                // Calc-To date of the last insurance period is set the year-end date
                if (isLast)
                {
                    InsurancePeriods[periodCounter].To_Calc = Program.ELMMain.YearEnd;
                }
            }
        }

        // Define post payment period (for FAK, KTG, UVG or UVGZ)
        protected virtual void DefinePostPaymentPeriod(string satList)
        {
            // Sort InsurancePeriods to have the first one
            InsurancePeriods.OrderBy(x => x.From);

            // Removes post payment if the first insurance period already starts on the year start
            if (InsurancePeriods.Count > 0)
            {
                // When the first listed period begins on YearStart, there is no uncovered stretch
                // before it to post.
                if (InsurancePeriods.First().From == Program.ELMMain.YearStart)
                {
                    return;
                }
            }

            // Removes post payment if there are no salaries to post
            DateTime fromCalc = Program.ELMMain.YearStart;
            DateTime toCalc;
            // The uncovered stretch runs from YearStart to the day before the first period's
            // calculation start, or covers the whole year when there are no periods.
            if (InsurancePeriods.Count == 0)
            {
                toCalc = Program.ELMMain.YearEnd;
            }
            else
            {
                toCalc = InsurancePeriods.First().From_Calc.AddDays(-1);
            }
            // No period is added unless the post-payment salary types sum to more than zero over
            // the year and the given salary types are non-zero in the uncovered stretch.
            if (Tools.GetSalaryValueForPeriod(this.DB, this.Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_HasPostPayment), Program.ELMMain.YearStart, Program.ELMMain.YearEnd) <= decimal.Zero ||
                Tools.GetSalaryValueForPeriod(this.DB, this.Pid, satList, fromCalc, toCalc) == decimal.Zero)
            {
                return;
            }

            InsurancePeriod insurancePeriod = new InsurancePeriod();
            insurancePeriod.From_Calc = fromCalc;
            insurancePeriod.To_Calc = toCalc;

            // The latest-ending deduction that ended before the year is used.
            foreach (DataRow dr in FilterPersonDeductions.OrderByDescending(x => Tools.GetRowDateMax(x, "ValidTo")))
            {
                if (Tools.GetRowDateMax(dr, "ValidTo") < (Program.ELMMain.YearStart))
                {
                    insurancePeriod.From = dr.Field<DateTime>("ValidFrom");
                    // From is clamped to one year before YearStart at the earliest, so a row valid
                    // over several earlier years yields a period starting at YearStart minus one
                    // year.
                    if (DateTime.Compare(insurancePeriod.From, Program.ELMMain.YearStart.AddYears(-1)) < 0)
                    {
                        insurancePeriod.From = Program.ELMMain.YearStart.AddYears(-1);
                    }
                    insurancePeriod.To = dr.Field<DateTime>("ValidTo");
                    insurancePeriod.InsuranceCode = dr.Field<string>("InCode");
                    insurancePeriod.DeductionCode = dr.Field<string>("Code");
                    // The canton is looked up for the deduction's end date; the period is appended
                    // after DefineCalcPeriods, so it keeps the range set above, and the break
                    // limits it to one row.
                    insurancePeriod.Canton = Tools.GetPostPaymentCanton(this.DB, this.Pid, insurancePeriod.To);
                    InsurancePeriods.Add(insurancePeriod);
                    break;
                }
            }
        }

        // Returns a comma-seperated list of salary-types
        protected string DefinePostPaymentsSalaryTypes(string[] satLists)
        {
            // Joins the lists with commas in array order, so {"a","b"} gives "a,b" and an empty
            // array gives an empty string.
            string result = string.Empty;
            foreach (string satList in satLists.ToList())
            {
                if (result == string.Empty)
                {
                    result = satList;
                }
                else
                {
                    result = result + "," + satList;
                }
            }
            return result;
        }

        // Filter persdedinsu file for current pid and insurance type
        protected void FilterPersonDeduction()
        {
            // Cleared first so that no rows from the previous person remain; the query keeps this
            // person's rows of the current insurance type, oldest ValidFrom first, and
            // DefinePeriods relies on that order.
            this.FilterPersonDeductions.Clear();
            if (this.Pid != string.Empty && this.InsuType != 0)
            {
                foreach (DataRow dr in from p in this.DB.Tbl("Ped").AsEnumerable()
                                       where (p.Field<string>("Pid") == this.Pid)
                                       where (p.Field<int>("InsuTypeRef") == this.InsuType)
                                       orderby (p.Field<DateTime>("ValidFrom"))
                                       select p)
                {
                    this.FilterPersonDeductions.Add(dr);
                }
            }
        }
    }
}
