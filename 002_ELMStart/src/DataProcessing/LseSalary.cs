/*
 * Builds the statistic salary entries of a salary declaration, one entry per period for each
 * employee. Do clears the inherited InsurancePeriods list for the person id, DefinePeriods fills
 * it, and DoOnePeriod writes one StatisticSalaryType per period into the staff row's array at the
 * matching index. Amounts come from GetStatisticNumberTotal, which adds or subtracts the result
 * rows of a statistic number over the reporting periods within a date range. Each entry also gets
 * a workplace reference, October month values when it overlaps October, and education, job title,
 * position and contract from the person row. DoOnePeriod counts entries in NumberOfSalaryTags, and
 * DoSalaryTags writes that count to the company counters, so it reflects only the entries built
 * before it runs.
 */
using ELMStart.ELM;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.Properties;
using Swissdec.Elm.SalaryDeclaration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELMStart.DataProcessing
{
    internal class LseSalary : DataProcessingBase
    {
        public LseSalary(SalaryDeclarationType sd, FilterData filter)
            : base(sd, filter)
        {
        }

        /// <summary>
        /// rowCnt indexes SD.Company.Staff, so the staff entry must already exist. The new array
        /// gets exactly one slot per period, and periodCounter follows list order, so entry N
        /// belongs to the Nth period.
        /// </summary>
        public override void Do(int rowCnt, string pid)
        {
            Pid = pid;
            // The period list lives in the base class and is shared across employees; without
            // clearing it, the previous employee's periods would be built again for this one.
            InsurancePeriods.Clear();

            DefinePeriods();
            int periodCounter = 0;

            if (InsurancePeriods.Count > 0)
            {
                // Any StatisticSalaries array from an earlier run for this staff row is replaced,
                // not extended.
                SD.Company.Staff[rowCnt].StatisticSalaries = new StatisticSalaryType[InsurancePeriods.Count];

                foreach (InsurancePeriod period in InsurancePeriods)
                {
                    DoOnePeriod(rowCnt, period, periodCounter);
                    periodCounter++;
                }
            }
        }

        public override void DoTotals()
        {
            DoSalaryTags();
        }

        /// <remarks>Naming degrades from 'Statistic' to 'Tag'</remarks>
        public override void DoSalaryTags()
        {
            if (SD.Company.SalaryCounters == null)
            {
                SD.Company.SalaryCounters = new SalaryCountersType();
            }
            // NumberOfSalaryTags has been incremented once per DoOnePeriod call, so this is the
            // running total of entries built so far.
            SD.Company.SalaryCounters.NumberOfStatisticSalaryTags = NumberOfSalaryTags;
            SD.Company.SalaryCounters.NumberOfStatisticSalaryTagsSpecified = true;
        }

        /// <summary>
        /// Only ProcessByDistributor is set on the returned controls; nothing else in this class
        /// reads or changes them.
        /// </summary>
        public ControlsType DoJob()
        {
            ControlsType controlsType = new ControlsType
            {
                ProcessByDistributor = true
            };
            return controlsType;
        }

        protected override void DoOnePeriod(int rowCnt, InsurancePeriod period, int periodCounter)
        {
            StatisticSalaryType statisticSalary = new StatisticSalaryType();
            NumberOfSalaryTags++;
            // The workplace is matched on the period's end date; when no workplace row covers it,
            // 0 is passed to BuildID.
            long wpid = GetWorkplaceForPeriod(period);
            statisticSalary.workplaceIDRef = Tools.BuildID(wpid.ToString());

            statisticSalary.Period = new TimePeriodType
            {
                from = period.From,
                until = period.To
            };

            // Each Set method takes and returns dynamic so the same code fills both
            // StatisticSalaryType here and MonthValuesType in GetOctoberSalaries. Each one also
            // sets the matching Specified flag only when the amount is not zero, so zero amounts
            // are flagged as not specified. Amounts use From_Calc and To_Calc, not the reported
            // From and To.
            statisticSalary = SetWorkHours(statisticSalary, period);

            statisticSalary = SetWorkLessons(statisticSalary, period);

            statisticSalary = SetGrossEarnings(statisticSalary, period);

            statisticSalary = SetSocialContributions(statisticSalary, period);

            statisticSalary = SetAllowances(statisticSalary, period);

            statisticSalary = SetOvertime(statisticSalary, period);

            statisticSalary = SetEarnings13th(statisticSalary, period);

            statisticSalary = SetSporadicBenefits(statisticSalary, period);

            statisticSalary = SetPaymentsByThird(statisticSalary, period);

            statisticSalary = SetFamilyIncomeSupplement(statisticSalary, period);

            statisticSalary = SetFringeBenefits(statisticSalary, period);

            statisticSalary = SetCapitalPayment(statisticSalary, period);

            statisticSalary = SetOtherBenefits(statisticSalary, period);

            statisticSalary = SetBVGLPPRegularContribution(statisticSalary, period);

            statisticSalary = SetBVGLPPPurchaseContribution(statisticSalary, period);

            DataRow personRow = Tools.GetPerson(DB, Pid);
            DateTime octoberFrom = new DateTime(Program.ELMMain.Year, 10, 1);
            DateTime octoberTo = new DateTime(Program.ELMMain.Year, 10, 31);
            // The period overlaps October unless it ends before 1 October or starts after 31
            // October. For example, a period ending 30 September gets null, and one starting 15
            // October gets values. The October values always cover the whole month, not only the
            // overlapping part.
            if (!(period.To < octoberFrom || period.From > octoberTo))
            {
                statisticSalary.October = GetOctoberSalaries(personRow);
            }
            else
            {
                statisticSalary.October = null;
            }

            EducationType educationtype;
            // If no education code maps, Education stays unset, the entry is still stored, and the
            // error text is attached to the person in the filter list instead.
            if (GetEducation(personRow, out educationtype))
            {
                statisticSalary.Education = educationtype;
            }
            else
            {
                Person person = Filter.PersList.GetPersonByPid(Pid);
                person.Message = MessageTexts.ErrorLseEducationMissing;
                Filter.PersList.ChangePerson(Pid, person);
            }

            statisticSalary.JobTitle = personRow.Field<string>("Profession");
            statisticSalary.Position = GetCadrePosition(personRow);
            statisticSalary.Contract = GetContractType(personRow);

            // Stored last, so a failure in any step above leaves this slot null.
            SD.Company.Staff[rowCnt].StatisticSalaries[periodCounter] = statisticSalary;
        }

        /// <summary>
        /// Fills InsurancePeriods for Pid, where From and To are the reported period and From_Calc
        /// and To_Calc are the range used to sum amounts. This method always adds at least one
        /// period when there are no employment records in the year, and one per record otherwise.
        /// </summary>
        protected override void DefinePeriods()
        {
            DateTime dateFrom = Program.ELMMain.YearStart;
            DateTime dateTo = Program.ELMMain.YearEnd;

            // Without employment in the year, the employee is reported only because a salary
            // was paid. When parameter 26000 shows a positive amount, the period is taken from the
            // previous year's employment, and the amounts are still taken from the current year.
            if (!Tools.GetAllPexRecords(DB, Pid, dateFrom, dateTo).Any())
            {
                //Salary was paid -> 13th salary
                InsurancePeriod insurance = new InsurancePeriod();
                // The parameter value is passed as the salary type to test; a positive total in
                // the current year selects the previous-year period.
                if (Tools.GetSalaryValueForPeriod(DB, Pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_HasPostPayment), Program.ELMMain.YearStart, Program.ELMMain.YearEnd) > 0)
                {
                    // Entry and exit dates are looked up over the previous calendar year, shifted
                    // one year back from the current year bounds.
                    List<DateTime> previousYearEntryDates = Tools.GetEntryDatesForPeriod(DB, Pid, dateFrom.AddYears(-1), dateTo.AddYears(-1));
                    List<DateTime> previousYearExitDates = Tools.GetExitDatesForPeriod(DB, Pid, dateFrom.AddYears(-1), dateTo.AddYears(-1));

                    if (previousYearEntryDates.Count > 0)
                    {
                        // With several entries last year, the earliest is used, so the period
                        // spans all of them.
                        insurance.From = previousYearEntryDates.Min();
                    }
                    else
                    {
                        // With no entry last year, the period starts at the first day of the
                        // previous year.
                        insurance.From = Program.ELMMain.YearStart.AddYears(-1);
                    }
                    // With no exit last year, the period ends at the end of the previous year.
                    insurance.To = previousYearExitDates.Count > 0 ? previousYearExitDates.Max() : Program.ELMMain.YearStart.AddDays(-1);
                    insurance.From_Calc = Program.ELMMain.YearStart;
                    insurance.To_Calc = Program.ELMMain.YearEnd;
                }
                else
                {
                    // Without such a payment, both the reported and the calculation range are the
                    // whole current year.
                    insurance.From = dateFrom;
                    insurance.From_Calc = dateFrom;
                    insurance.To = dateTo;
                    insurance.To_Calc = dateTo;
                }
                InsurancePeriods.Add(insurance);
            }
            else
            {
                // One period per employment record overlapping the year, in the order the records
                // are returned.
                foreach (DataRow pexRow in Tools.GetAllPexRecords(DB, Pid, dateFrom, dateTo))
                {
                    InsurancePeriod insurance = new InsurancePeriod();

                    // An entry before the year start is clipped to the year start, so the period
                    // never reaches into the previous year.
                    if (pexRow.Field<DateTime>("Entry") < dateFrom)
                    {
                        insurance.From = dateFrom;
                        insurance.From_Calc = dateFrom;
                    }
                    else
                    {
                        insurance.From = pexRow.Field<DateTime>("Entry");
                        insurance.From_Calc = insurance.From;
                    }

                    // An open employment with no exit date runs to the year end.
                    if (pexRow["Exit"] is DBNull)
                    {
                        insurance.To = dateTo;
                        insurance.To_Calc = dateTo;
                    }
                    else
                    {
                        insurance.To = pexRow.Field<DateTime>("Exit");
                        // The calculation range still runs to the year end after an exit, so
                        // amounts paid later in the year fall into this period unless a following
                        // record shortens it below.
                        insurance.To_Calc = dateTo;
                    }

                    if (InsurancePeriods.Count > 0)
                    {
                        // The previous period's calculation end is moved to the day before this
                        // one starts, so calculation ranges don't overlap. With records sorted by
                        // entry date, an exit on 31 March followed by an entry on 1 June gives
                        // calculation ranges from the year start to 31 May and from 1 June to the
                        // year end.
                        InsurancePeriods.Last().To_Calc = insurance.From_Calc.AddDays(-1);
                    }

                    InsurancePeriods.Add(insurance);
                }
            }
        }

        private dynamic SetWorkHours(dynamic salary, InsurancePeriod period)
        {
            // The parameter holds a comma-separated list of salary type ids, for example "3,5"
            // gives 3 and 5. Every element is parsed here, so an empty element raises a
            // FormatException, unlike SetWorkLessons, which skips empty elements.
            List<string> saStr = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Statistics_AmountHours).Split(',').ToList<string>();
            List<int> workHoursSources = new List<int>();
            foreach (string str in saStr)
            {
                workHoursSources.Add(int.Parse(str));
            }
            decimal workHourValue = Tools.GetSalaryFactorForPeriod(DB, Pid, workHoursSources, period.From_Calc, period.To_Calc);
            // The value is passed through Tools.Cvt2DecimalForm before being stored and tested
            // against zero.
            salary.TotalHoursOfWork = Tools.Cvt2DecimalForm(workHourValue);
            salary.TotalHoursOfWorkSpecified = salary.TotalHoursOfWork != 0m;

            return salary;
        }

        private dynamic SetWorkLessons(dynamic salary, InsurancePeriod period)
        {
            List<string> saStr = Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Statistics_AmountLessons).Split(',').ToList<string>();
            List<int> lessonsSources = new List<int>();
            foreach (string str in saStr)
            {
                // Empty elements, such as from an empty parameter or a trailing comma, are
                // skipped.
                if (!string.IsNullOrEmpty(str))
                {
                    lessonsSources.Add(int.Parse(str));
                }
            }
            decimal lessonsValue = Tools.GetSalaryFactorForPeriod(DB, Pid, lessonsSources, period.From_Calc, period.To_Calc);

            // Lessons are stored as text, and null when the total is zero, since this field has no
            // Specified flag.
            if (lessonsValue != 0)
            {
                salary.TotalLessonsOfWork = lessonsValue.ToString();
            }
            else
            {
                salary.TotalLessonsOfWork = null;
            }
            return salary;
        }

        private dynamic SetGrossEarnings(dynamic salary, InsurancePeriod period)
        {
            // Statistic number 1 is summed over the calculation range; the following Set methods
            // repeat this pattern with their own statistic numbers.
            salary.GrossEarnings = GetStatisticNumberTotal(1, period.From_Calc, period.To_Calc);
            salary.GrossEarningsSpecified = salary.GrossEarnings != 0m;

            return salary;
        }

        private dynamic SetSocialContributions(dynamic salary, InsurancePeriod period)
        {
            // Statistic number 4, summed over the same calculation range.
            salary.SocialContributions = GetStatisticNumberTotal(4, period.From_Calc, period.To_Calc);
            salary.SocialContributionsSpecified = salary.SocialContributions != 0m;

            return salary;
        }

        private dynamic SetAllowances(dynamic salary, InsurancePeriod period)
        {
            salary.Allowances = GetStatisticNumberTotal(2, period.From_Calc, period.To_Calc);
            salary.AllowancesSpecified = salary.Allowances != 0m;

            return salary;
        }

        private dynamic SetOvertime(dynamic salary, InsurancePeriod period)
        {
            salary.Overtime = GetStatisticNumberTotal(7, period.From_Calc, period.To_Calc);
            salary.OvertimeSpecified = salary.Overtime != 0m;

            return salary;
        }

        private dynamic SetEarnings13th(dynamic salary, InsurancePeriod period)
        {
            // Statistic number 6; like the other numbers, the total is net of minus entries and
            // can be negative.
            salary.Earnings13th = GetStatisticNumberTotal(6, period.From_Calc, period.To_Calc);
            salary.Earnings13thSpecified = salary.Earnings13th != 0m;

            return salary;
        }

        private dynamic SetSporadicBenefits(dynamic salary, InsurancePeriod period)
        {
            salary.SporadicBenefits = GetStatisticNumberTotal(8, period.From_Calc, period.To_Calc);
            salary.SporadicBenefitsSpecified = salary.SporadicBenefits != 0m;

            return salary;
        }

        private dynamic SetPaymentsByThird(dynamic salary, InsurancePeriod period)
        {
            salary.PaymentsByThird = GetStatisticNumberTotal(14, period.From_Calc, period.To_Calc);
            salary.PaymentsByThirdSpecified = salary.PaymentsByThird != 0m;

            return salary;
        }

        private dynamic SetFamilyIncomeSupplement(dynamic salary, InsurancePeriod period)
        {
            salary.FamilyIncomeSupplement = GetStatisticNumberTotal(3, period.From_Calc, period.To_Calc);
            salary.FamilyIncomeSupplementSpecified = salary.FamilyIncomeSupplement != 0m;

            return salary;
        }

        private dynamic SetFringeBenefits(dynamic salary, InsurancePeriod period)
        {
            salary.FringeBenefits = GetStatisticNumberTotal(9, period.From_Calc, period.To_Calc);
            salary.FringeBenefitsSpecified = salary.FringeBenefits != 0m;

            return salary;
        }

        private dynamic SetCapitalPayment(dynamic salary, InsurancePeriod period)
        {
            salary.CapitalPayment = GetStatisticNumberTotal(10, period.From_Calc, period.To_Calc);
            salary.CapitalPaymentSpecified = salary.CapitalPayment != 0m;

            return salary;
        }

        private dynamic SetOtherBenefits(dynamic salary, InsurancePeriod period)
        {
            salary.OtherBenefits = GetStatisticNumberTotal(11, period.From_Calc, period.To_Calc);
            salary.OtherBenefitsSpecified = salary.OtherBenefits != 0m;

            return salary;
        }

        private dynamic SetBVGLPPRegularContribution(dynamic salary, InsurancePeriod period)
        {
            // Statistic number 5; also the last amount included in the October values.
            salary.BVGLPPRegularContribution = GetStatisticNumberTotal(5, period.From_Calc, period.To_Calc);
            salary.BVGLPPRegularContributionSpecified = salary.BVGLPPRegularContribution != 0m;

            return salary;
        }

        private dynamic SetBVGLPPPurchaseContribution(dynamic salary, InsurancePeriod period)
        {
            // Statistic number 15, only set on the period entry, not on the October values.
            salary.BVGLPPPurchaseContribution = GetStatisticNumberTotal(15, period.From_Calc, period.To_Calc);
            salary.BVGLPPPurchaseContributionSpecified = salary.BVGLPPPurchaseContribution != 0m;

            return salary;
        }

        /// <summary>
        /// EmpRate is read as decimal and stored as text; a zero rate becomes null.
        /// </summary>
        private void SetActivityRate(ref MonthValuesType salary, DataRow person)
        {
            decimal empRate = person.Field<decimal>("EmpRate");
            if (empRate != 0)
            {
                salary.ActivityRate = empRate.ToString();
            }
            else
            {
                salary.ActivityRate = null;
            }
        }

        /// <summary>
        /// Sums the results of Pid for all salary types whose StatNum matches, over the reporting
        /// periods whose date lies between fromDate and toDate, both inclusive.
        /// </summary>
        private decimal GetStatisticNumberTotal(int statisticNumber, DateTime fromDate, DateTime toDate)
        {
            decimal reportValue = 0;
            decimal statisticNumberTotal = 0;

            // Reporting periods are ordered by Id, so the first and last rows give the lowest and
            // highest period id in the range.
            var rowsPrd = DB.Tbl("Prd").AsEnumerable()
                .Where(p => p.Field<DateTime>("Date") >= fromDate)
                .Where(p => p.Field<DateTime>("Date") <= toDate)
                .OrderBy(p => p.Field<int>("Id"));

            // No reporting period in the range means there is nothing to sum, and zero is
            // returned.
            if (rowsPrd.Count() == 0)
            {
                return 0;
            }

            DataRow minPeriodRow = rowsPrd.First();
            int minPeriod = minPeriodRow.Field<int>("Id");
            DataRow maxPeriodRow = rowsPrd.Last();
            int maxPeriod = maxPeriodRow.Field<int>("Id");

            var rowsSat = DB.Tbl("Sat").AsEnumerable()
                .Where(p => p.Field<string>("StatNum") == Convert.ToString(statisticNumber))
                .OrderBy(p => p.Field<int>("Id"));

            foreach (DataRow rowSat in rowsSat)
            {
                // Results are filtered by period id between the lowest and highest id, so any
                // result whose period id falls inside that span is counted, and the result table
                // is scanned again for each salary type.
                var resultRows = DB.Tbl("Res").AsEnumerable()
                    .Where(p => p.Field<string>("Pid") == Pid)
                    .Where(p => p.Field<int>("SatId") == Convert.ToInt32(rowSat["Id"].ToString()))
                    .Where(p => p.Field<int>("PrdId") >= minPeriod)
                    .Where(p => p.Field<int>("PrdId") <= maxPeriod);

                foreach (DataRow rowRes in resultRows)
                {
                    reportValue = rowRes.Field<decimal>("Result");
                    // SatEffect decides the sign: plus adds, minus subtracts, any other value is
                    // ignored. For example, 1000 with plus and 200 with minus give 800.
                    int satEffect = Convert.ToInt32(rowRes.Field<string>("SatEffect"));
                    if (satEffect == (int)SalEffect.plus)
                    {
                        statisticNumberTotal += reportValue;
                    }
                    else
                    {
                        if (satEffect == (int)SalEffect.minus)
                        {
                            statisticNumberTotal -= reportValue;
                        }
                    }
                }
            }

            return statisticNumberTotal;
        }

        /// <summary>
        /// Maps WorkEdu, and for codes 1 and 2 also StaUniDegree, to an education type, returning
        /// false when the combination has no mapping. For example, WorkEdu 2 with StaUniDegree 3
        /// gives abgeschlosseneFachmittelschuleIV, while WorkEdu 2 with StaUniDegree 1 gives false.
        /// </summary>
        private bool GetEducation(DataRow person, out EducationType eduType)
        {
            int workedu = Convert.ToInt32(person.Field<string>("WorkEdu"));
            // StaUniDegree is converted even when WorkEdu does not use it, so it must hold a
            // number or be null; a null string converts to 0.
            int stauni = Convert.ToInt32(person.Field<string>("StaUniDegree"));
            // Default for the out value; the caller ignores it when false is returned.
            eduType = EducationType.primarschulabschlussI;
            switch (workedu)
            {
                case 1:
                    switch (stauni)
                    {
                        case 1:
                            eduType = EducationType.ohneSchuleAbschluss;
                            return true;
                        case 2:
                            eduType = EducationType.primarschulabschlussI;
                            return true;
                        case 3:
                            eduType = EducationType.realschulabschlussII;
                            return true;
                        default:
                            return false;
                    }
                case 2:
                    switch (stauni)
                    {
                        case 2:
                            eduType = EducationType.maturitaetIII;
                            return true;
                        case 3:
                            eduType = EducationType.abgeschlosseneFachmittelschuleIV;
                            return true;
                        default:
                            return false;
                    }
                case 3:
                    eduType = EducationType.ohneBerufsbildung;
                    return true;
                case 4:
                    eduType = EducationType.beruflicheGrundausbildungI;
                    return true;
                case 5:
                    eduType = EducationType.berufsvorbereitendeSchuleII;
                    return true;
                case 6:
                    eduType = EducationType.eidgFaehigkeitszeugnisIII;
                    return true;
                case 7:
                    eduType = EducationType.eidgBerufsattestVIII;
                    return true;
                case 8:
                    eduType = EducationType.berufsmaturitaetIV;
                    return true;
                default:
                    return false;
            }
        }

        private PositionType GetCadrePosition(DataRow person)
        {
            // int.Parse requires a numeric Cadre value; codes 1 to 4 map directly and any other
            // number gives NichtCadreEingesetzt.
            int cadre = int.Parse(person.Field<string>("Cadre"));
            switch (cadre)
            {
                case 1:
                    return PositionType.FührungskraftmitunqualifiziertenMitarbeitenden;
                case 2:
                    return PositionType.Spezialistenfunktion;
                case 3:
                    return PositionType.anderFunktionEingesetzt;
                case 4:
                    return PositionType.nichtVorgesetzterFachspezialist;
                default:
                    return PositionType.NichtCadreEingesetzt;
            }
        }

        private EmploymentContractType GetContractType(DataRow person)
        {
            // The Contract value must be numeric as well; codes 1 to 8 map directly and any other
            // number falls to the default contract type.
            int conType = int.Parse(person.Field<string>("Contract"));
            switch (conType)
            {
                case 1:
                    return EmploymentContractType.NormalerArbeitsvertrag;
                case 2:
                    return EmploymentContractType.FixterArbeitsvertrag;
                case 3:
                    return EmploymentContractType.BefristeterArbeitsvertrag;
                case 4:
                    return EmploymentContractType.KapitaenArbeitsvertrag;
                case 5:
                    return EmploymentContractType.HausangestellterArbeitsvertrag;
                case 6:
                    return EmploymentContractType.LehrvertragnachBBG;
                case 7:
                    return EmploymentContractType.EinsatzII;
                case 8:
                    return EmploymentContractType.arbeitnehmerEinsatz;
                default:
                    return EmploymentContractType.Önderartigesverhältnis;
            }
        }

        /// <summary>
        /// Builds the October month values over the whole calendar October of the reporting year,
        /// with the activity rate from the person row.
        /// </summary>
        private MonthValuesType GetOctoberSalaries(DataRow person)
        {
            InsurancePeriod octoberPeriod = new InsurancePeriod
            {
                From = new DateTime(Program.ELMMain.Year, 10, 1),
                From_Calc = new DateTime(Program.ELMMain.Year, 10, 1),
                To = new DateTime(Program.ELMMain.Year, 10, 31),
                To_Calc = new DateTime(Program.ELMMain.Year, 10, 31)
            };

            MonthValuesType statisticSalary = new MonthValuesType();
            SetActivityRate(ref statisticSalary, person);

            // Only hours, lessons, gross earnings, social contributions, allowances, payments by
            // third, family income supplement and regular BVG contributions are filled here; the
            // other amounts of the period entry are left unset.
            statisticSalary = SetWorkHours(statisticSalary, octoberPeriod);

            statisticSalary = SetWorkLessons(statisticSalary, octoberPeriod);

            statisticSalary = SetGrossEarnings(statisticSalary, octoberPeriod);

            statisticSalary = SetSocialContributions(statisticSalary, octoberPeriod);

            statisticSalary = SetAllowances(statisticSalary, octoberPeriod);

            statisticSalary = SetPaymentsByThird(statisticSalary, octoberPeriod);

            statisticSalary = SetFamilyIncomeSupplement(statisticSalary, octoberPeriod);

            statisticSalary = SetBVGLPPRegularContribution(statisticSalary, octoberPeriod);

            return statisticSalary;
        }

        /// <summary>
        /// Returns the workplace id of Pid whose range contains the period end, or 0 when none
        /// does.
        /// </summary>
        private long GetWorkplaceForPeriod(InsurancePeriod period)
        {
            var res = DB.Tbl("Pwp").AsEnumerable().Where(p => p.Field<string>("Pid") == Pid)
                .OrderByDescending(p => p.Field<DateTime>("From"));
            foreach (DataRow wpRow in res)
            {
                // The bounds come from Tools.GetRowDateMin and GetRowDateMax, and both ends are
                // inclusive.
                DateTime dateFrom = Tools.GetRowDateMin(wpRow, "From");
                DateTime dateTo = Tools.GetRowDateMax(wpRow, "To");
                if (period.To >= dateFrom && period.To <= dateTo)
                {
                    return wpRow.Field<int>("WpId");
                }
            }
            return 0;
        }
    }
}
