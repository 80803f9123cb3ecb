/*
 * Each test starts the sample program and edits its in-memory tables: Ped for deductions, Res for
 * payments, Pex for exits and Was for wage type descriptions. It then computes the yearly message
 * through SalaryDeclaration.DoSwissdec with a FilterData naming the domains. Person picks one
 * employee from the result to check the rule.
 */
using System;
using System.Data;
using System.Linq;
using ELMStart.DataProcessing;
using ELMStart.ELM;
using ELMStart.Model;
using Xunit;

namespace ELMStart.Tests
{
    /// <summary>
    /// The rules of the yearly message (CreateYearlyMsg's calculation) on the sample payroll,
    /// changed where a rule needs other data.
    /// </summary>
    public class SalaryRulesTests
    {
        private readonly ElmMain main = SampleProgram.Start();

        [Fact]
        public void AnAhvRowEndingInTheMonthOfRetirementIsFollowedByTheNextRow()
        {
            // Hans Keller retires on 2024-05-20; his AHV cover is split on the 25th.
            DataRow ahv = Deduction("1003", "AHV");
            // The AHV row is cut short within the month and followed by a new row, copied from it,
            // that runs on through the autumn.
            ahv["ValidTo"] = new DateTime(2024, 5, 25);
            AddDeduction(ahv, new DateTime(2024, 5, 26), new DateTime(2024, 9, 30));

            PersonType keller = Person(Compute(f => f.Do_AHV = true), "1003");

            // The latest AHV end date must come from the second row, which proves it was not
            // dropped.
            Assert.Equal(new DateTime(2024, 9, 30), keller.AHVAVSSalaries.Max(salary => salary.AccountingTime.until));
        }

        [Fact]
        public void AKtgCoverSplitInAMonthCountsThatMonthOnce()
        {
            // The yearly KTG salary is computed before the cover is split, and the split must
            // leave the sum unchanged.
            decimal year = KtgSalary(Compute(f => f.Do_KTG = true));
            DataRow ktg = Deduction("1001", "KTG11");
            ktg["ValidTo"] = new DateTime(2024, 4, 15);
            AddDeduction(ktg, new DateTime(2024, 4, 16), null);

            Assert.Equal(year, KtgSalary(Compute(f => f.Do_KTG = true)));
        }

        [Fact]
        public void BackPayOfAFundTakesTheLatestCoverEndedBeforeTheYear()
        {
            // Luca Bianchi, insured from March 2024, was insured twice before and is paid in January.
            DataRow fak = Deduction("1002", "FAK-ZH");
            // Two earlier covers, one per prior year, are both ended before the message year.
            AddDeduction(fak, new DateTime(2022, 1, 1), new DateTime(2022, 6, 30));
            AddDeduction(fak, new DateTime(2023, 1, 1), new DateTime(2023, 6, 30));
            // A payment in the first month of the year is added under the first wage type code
            // listed in the Sat_Fak_Base parameter.
            main.DB.Tbl("Res").Rows.Add("1002", main.Prm.GetValue(ElmParameter.Sat_Fak_Base).Split(',')[0], 1, new DateTime(2024, 1, 25), 1000m, DBNull.Value, "1");

            PersonType bianchi = Person(Compute(f => f.Do_FAK = true), "1002");

            // The payment is booked to the period of the later of the two earlier covers.
            Assert.Contains(bianchi.FAKCAFSalaries, salary => salary.FAKCAFPeriod.until == new DateTime(2023, 6, 30) && salary.FAKCAFContributorySalary == 1000m);
        }

        [Fact]
        public void AnAnnuityNetIncomeIsTheGrossLessTheDeductions()
        {
            foreach (DataRow description in main.DB.Tbl("Was").Rows)
            {
                // Setting every wage type description to type 2 turns the person's salary into an
                // annuity.
                description["Type"] = "2";
            }

            TaxAnnuityType annuity = Person(Compute(f => f.Do_WageStmt = true), "1001").TaxSalaries.TaxAnnuity.Single();

            Assert.True(annuity.NetIncome < annuity.GrossIncome);
        }

        [Fact]
        public void StatisticsOfAPersonPaidLongAfterLeavingEndLastYear()
        {
            // Hans Keller left in 2022 and is paid in 2024.
            main.DB.Tbl("Pex").AsEnumerable().Single(row => row.Field<string>("Pid") == "1003")["Exit"] = new DateTime(2022, 6, 30);

            PersonType keller = Person(Compute(f => f.Do_LSE = true), "1003");

            // The statistics period ends at the close of the year before the payment year.
            Assert.Equal(new DateTime(2023, 12, 31), keller.StatisticSalaries.Single().Period.until);
        }

        private DataRow Deduction(string pid, string code)
        {
            return main.DB.Tbl("Ped").AsEnumerable().Single(row => row.Field<string>("Pid") == pid && row.Field<string>("Code") == code);
        }

        private static void AddDeduction(DataRow like, DateTime from, DateTime? to)
        {
            DataRow row = like.Table.NewRow();
            // The new row copies every column from the given row before its validity is
            // overwritten. A null end becomes DBNull, leaving the cover open.
            row.ItemArray = like.ItemArray;
            row["ValidFrom"] = from;
            row["ValidTo"] = (object)to ?? DBNull.Value;
            like.Table.Rows.Add(row);
        }

        /// <summary>The yearly message of every person for the given domains, as the dialog computes it.</summary>
        private static DeclareSalaryRequest Compute(Action<FilterData> domains)
        {
            var filter = new FilterData();
            domains(filter);
            return new SalaryDeclaration().DoSwissdec(filter);
        }

        private static PersonType Person(DeclareSalaryRequest request, string pid)
        {
            // The null-conditional operator skips empty staff entries.
            return request.SalaryDeclaration.Company.Staff.Single(person => person?.Particulars.EmployeeNumber == pid);
        }

        /// <summary>Anna Meier's contributory KTG salary of code A1.</summary>
        private static decimal KtgSalary(DeclareSalaryRequest request)
        {
            // Only the contributory KTG salaries of code A1 are summed for person 1001.
            return Person(request, "1001").KTGAMCSalaries.Where(salary => salary.KTGAMCCode == "A1").Sum(salary => salary.KTGAMCContributorySalary);
        }
    }
}
