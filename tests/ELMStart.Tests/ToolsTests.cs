/*
 * Exercises the Tools queries over small payroll tables built as XML by TestPayroll.Load:
 * employment periods, salary sums over pay periods, canton code mapping, and the withholding tax
 * cantons of a month. Res and Qhi write single result and withholding history rows, so each test
 * lists only the columns it needs. Every expected value follows from the rows shown in that test.
 */
using System;
using System.Globalization;
using System.Linq;
using ELMStart.Helper;
using Xunit;

namespace ELMStart.Tests
{
    public class ToolsTests
    {
        private static string Res(string pid, int sat, int prd, string date, string result)
        {
            // SatEffect is fixed at 1 for every row.
            return $"<Res><Pid>{pid}</Pid><SatId>{sat}</SatId><PrdId>{prd}</PrdId><PeriodDate>{date}</PeriodDate><Result>{result}</Result><SatEffect>1</SatEffect></Res>";
        }

        private static string Qhi(int id, string pid, string canton, string date, string dateCalc = null, int? correctionId = null)
        {
            // A row with a calculation date is written as record type 3, otherwise 1; CorrectionId
            // links a row to the row that corrects it.
            return $"<Qhi><Id>{id}</Id><Pid>{pid}</Pid><Date>{date}</Date>" + (dateCalc == null ? "" : $"<DateCalc>{dateCalc}</DateCalc>")
                + $"<RecordType>{(dateCalc == null ? 1 : 3)}</RecordType>" + (correctionId == null ? "" : $"<CorrectionId>{correctionId}</CorrectionId>")
                + $"<Canton>{canton}</Canton><CtyCode>CHE</CtyCode><QstSalary>5000</QstSalary><QstAscertainedSalary>5000</QstAscertainedSalary><QstAmount>250</QstAmount></Qhi>";
        }

        [Fact]
        public void EntryAndExitDatesAreThoseInsideThePeriod()
        {
            // Person 1 left in February an employment begun the year before, and came back in May.
            var db = TestPayroll.Load("<Pex><Pid>1</Pid><Entry>2023-11-01</Entry><Exit>2024-02-15</Exit></Pex>"
                + "<Pex><Pid>1</Pid><Entry>2024-05-01</Entry></Pex><Pex><Pid>2</Pid><Entry>2024-01-10</Entry></Pex>");
            DateTime from = new DateTime(2024, 1, 1), to = new DateTime(2024, 6, 30);

            // The entry from the previous year lies outside the range; only the May entry counts.
            Assert.Equal(new[] { new DateTime(2024, 5, 1) }, Tools.GetEntryDatesForPeriod(db, "1", from, to));
            Assert.Equal(new[] { new DateTime(2024, 2, 15) }, Tools.GetExitDatesForPeriod(db, "1", from, to));
            // Both employment records touch the range, the first through its February exit.
            Assert.Equal(2, Tools.GetAllPexRecords(db, "1", from, to).Count());
            // In a December to April window neither entry (November, May) falls inside.
            Assert.Empty(Tools.GetEntryDatesForPeriod(db, "1", new DateTime(2023, 12, 1), new DateTime(2024, 4, 30)));
            // The exit day itself still counts as employed.
            Assert.True(Tools.IsPersonEmployedAtDate(db, "1", new DateTime(2024, 2, 15)));
            // The gap between the two employments does not.
            Assert.False(Tools.IsPersonEmployedAtDate(db, "1", new DateTime(2024, 3, 1)));
        }

        [Fact]
        public void ASalarySumAddsTheListedWageTypesOfThePayPeriodsInTheRange()
        {
            var db = TestPayroll.Load("<Prd><Id>1</Id><Date>2024-01-31</Date></Prd><Prd><Id>2</Id><Date>2024-02-29</Date></Prd><Prd><Id>3</Id><Date>2024-03-31</Date></Prd>"
                + Res("1", 49200, 1, "2024-01-31", "1000") + Res("1", 49220, 1, "2024-01-31", "100")
                + Res("1", 49200, 2, "2024-02-29", "1000") + Res("1", 49220, 2, "2024-02-29", "150.5")
                + Res("1", 49200, 3, "2024-03-31", "1000") + Res("1", 5000, 1, "2024-01-31", "7777") + Res("2", 49200, 1, "2024-01-31", "999"));

            // 1000 + 100 + 1000 + 150.5 = 2250.5; the March period, wage type 5000 and person 2
            // all fall outside the filter.
            decimal sum = Tools.GetSalaryValueForPeriod(db, "1", "49200,49220", new DateTime(2024, 1, 1), new DateTime(2024, 2, 29));

            Assert.Equal(2250.5m, sum);
            // Cvt2DecimalForm gives two decimal places, for zero as well.
            Assert.Equal("2250.50", Tools.Cvt2DecimalForm(sum).ToString(CultureInfo.InvariantCulture));
            Assert.Equal("0.00", Tools.Cvt2DecimalForm(0).ToString(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EveryCantonCodeMapsToItsSchemaCantonAndAnUnknownCodeDoesNot()
        {
            // The cantons' two-letter codes, for both enum types.
            foreach (string code in "AG AI AR BE BL BS FR GE GL GR JU LU NE NW OW SG SH SO SZ TG TI UR VD VS ZG ZH".Split(' '))
            {
                Assert.Equal(code, Tools.GetKanton(code).ToString());
                Assert.Equal(code, Tools.GetKantonAndEx(code).ToString());
            }

            // GetKanton rejects an unknown code, while GetKantonAndEx maps it to EX.
            Assert.Throws<FormatException>(() => Tools.GetKanton("XX"));
            Assert.Equal(CantonAndEXType.EX, Tools.GetKantonAndEx("XX"));
        }

        [Fact]
        public void TheQstCantonsOfAMonthIncludeTheCantonsACorrectionLeaves()
        {
            // Person 2 moved from VD to BE: in February the January salary is corrected into BE.
            var db = TestPayroll.Load(Qhi(1, "1", "ZH", "2024-01-31") + Qhi(2, "1", "ZH", "2024-02-29") + Qhi(3, "2", "BE", "2024-02-29")
                + Qhi(4, "2", "VD", "2024-01-31", correctionId: 5) + Qhi(5, "2", "BE", "2024-01-31", "2024-02-15") + Qhi(6, "3", "GE", "2024-03-31"));

            // February gives ZH (person 1), BE (person 2's own February row and the correcting row
            // 5), and VD, which row 4 only reaches as the January row corrected by row 5; March's
            // GE is outside. The list comes sorted.
            Assert.Equal(new[] { "BE", "VD", "ZH" }, Tools.GetQstCantonList(db, new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)));
            // A month without rows gives an empty list.
            Assert.Empty(Tools.GetQstCantonList(db, new DateTime(2024, 4, 1), new DateTime(2024, 4, 30)));
            // Sorted because only the set of person 2's cantons is asserted, not their order.
            Assert.Equal(new[] { CantonAddressType.BE, CantonAddressType.VD }, Tools.CantonListFromHistory(db, "2", new DateTime(2024, 2, 1)).Select(c => c.CantonType).OrderBy(c => c).ToArray());
        }
    }
}
