/*
 * Builds message model objects in memory with no program or database. One test checks that
 * Progress is derived upward: an institution in error puts its domain and message in error. The
 * other feeds UVG and UVGZ salaries into the totals classes and checks the totals written into the
 * declaration's SalaryTotals after DoTotals.
 */
using System;
using System.Linq;
using ELMStart.DataProcessing.Totals;
using ELMStart.Model.Messages;
using ELMStart.Model.Messages.Institutions;
using Xunit;

namespace ELMStart.Tests
{
    public class OwnTypesTests
    {
        [Fact]
        public void AFailedInstitutionHoldsItsDomainAndMessageAtError()
        {
            var failed = new TaxInstitution { Status = new JobStatus { Progress = ItemChoiceType2.Error } };
            var done = new TaxInstitution { Result = new TaxQuittanceType() };
            var domain = new Domain { Institutions = { failed, done } };
            var message = new AnnualSalaryMessage
            {
                JobKey = "job-1",
                Status = new MessageStatus { Plausibility = new MessageStatus.PlausibilityState { CheckingFinished = true } },
                Domains = { domain }
            };

            // An institution holding a Result reports Progress.Result without any status.
            Assert.Equal(Progress.Result, done.Progress);
            Assert.Equal(Progress.Error, domain.Progress);
            // The message stays in error even though its plausibility check has finished.
            Assert.Equal(Progress.Error, message.Progress);
        }

        [Fact]
        public void UvgAndUvgzTotalsAreGroupedByInstitutionCodeAndSex()
        {
            // He is insured with code A1 all year, she with A3 until March and with A1 from April.
            var sd = new SalaryDeclarationType { Company = new CompanyType { SalaryTotals = new SalaryTotalsType() } };
            UVGLAASalaryType[] his = { Uvg("A1", 60000m) };
            UVGLAASalaryType[] hers = { Uvg("A3", 6000m), Uvg("A1", 18000m) };
            sd.Company.Staff = new[] { new PersonType { UVGLAASalaries = his }, new PersonType { UVGLAASalaries = hers } };
            var uvg = new UvgTotals(sd);
            // Entries are added per salary row with the person's sex flag and period, and DoTotals
            // then writes the grouped totals.
            uvg.AddTotals(his[0], "UVG1", true, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
            uvg.AddTotals(hers[0], "UVG1", false, new DateTime(2024, 1, 1), new DateTime(2024, 3, 31));
            uvg.AddTotals(hers[1], "UVG1", false, new DateTime(2024, 4, 1), new DateTime(2024, 12, 31));
            var uvgz = new UvgzTotals(sd);
            // The last argument identifies the person. In the expected totals 1001 counts as male
            // and 1002 as female.
            uvgz.AddTotals(Uvgz("A1", 30000m), "UVGZ11", 1001);
            uvgz.AddTotals(Uvgz("A1", 10000m), "UVGZ11", 1002);
            uvgz.AddTotals(Uvgz("A0", 0m), "UVGZ11", 1002);
            uvg.DoTotals();
            uvgz.DoTotals();

            UVGLAATotalsType uvgTotals = sd.Company.SalaryTotals.UVGLAATotals.Single();
            UVGLAABranchTotalType branch = uvgTotals.UVGLAABranchTotals.Single();
            // The master total is 60000 + 6000 + 18000 = 84000, with one person of each sex, and
            // both codes fall under branch A.
            Assert.Equal(new object[] { "#UVG", "A", 84000m, 1, 1 }, new object[] { uvgTotals.institutionIDRef, branch.BranchIdentifier, uvgTotals.UVGLAAMasterTotal, uvgTotals.NumberOfMalePersons, uvgTotals.NumberOfFemalePersons });
            // The female BUAP total is 6000 + 18000 = 24000, but her NBU total is only 18000, so
            // the A3 salary counts for BUAP only.
            Assert.Equal(new[] { 60000m, 60000m, 24000m, 18000m }, new[] { branch.MaleTotals.BUAPTotal, branch.MaleTotals.NBUBUANPAPTotal, branch.FemaleTotals.BUAPTotal, branch.FemaleTotals.NBUBUANPAPTotal });

            UVGZLAACTotalsType uvgzTotals = sd.Company.SalaryTotals.UVGZLAACTotals.Single();
            GenericCategoryTotalType category = uvgzTotals.UVGZLAACCategoryTotals.Single();
            // The master total is 30000 + 10000 = 40000. The zero A0 row adds no category, leaving
            // A1 as the single category.
            Assert.Equal(new object[] { "#UVGZ", 40000m, "A1", 30000m, 10000m }, new object[] { uvgzTotals.institutionIDRef, uvgzTotals.UVGZLAACMasterTotal, category.CategoryCode, category.MaleTotal, category.FemaleTotal });
        }

        private static UVGLAASalaryType Uvg(string code, decimal salary)
        {
            return new UVGLAASalaryType { institutionIDRef = "#UVG", UVGLAACode = code, UVGLAAGrossSalary = salary, UVGLAAContributorySalary = salary };
        }

        private static UVGZLAACSalaryType Uvgz(string code, decimal salary)
        {
            return new UVGZLAACSalaryType { institutionIDRef = "#UVGZ", UVGZLAACCode = code, UVGZLAACContributorySalary = salary };
        }
    }
}
