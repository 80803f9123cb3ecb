using ELMStart.Database;
using ELMStart.ELM;
using ELMStart.Enum;
using ELMStart.Model;
using Swissdec.Elm.Viewgen.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELMStart.Helper
{
    /// <summary>
    /// Lookups and rules over the payroll tables (Payroll.xsd), and the mappings of the payroll
    /// codes to the schema enums.
    /// </summary>
    public static class Tools
    {
        #region dates and amounts

        public static DateTime ConvertToFirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime ConvertToLastDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }

        /// <summary>
        /// An empty date counts as the earliest date.
        /// </summary>
        public static DateTime GetRowDateMin(DataRow row, string column)
        {
            return row.Field<DateTime?>(column) ?? DateTime.MinValue;
        }

        /// <summary>
        /// An empty date counts as open-ended, the latest date.
        /// </summary>
        public static DateTime GetRowDateMax(DataRow row, string column)
        {
            return row.Field<DateTime?>(column) ?? DateTime.MaxValue;
        }

        /// <summary>
        /// Amounts in the declaration carry two decimals: rounded half away from zero, and always
        /// written with both places (0 gives 0.00).
        /// </summary>
        public static decimal Cvt2DecimalForm(decimal value)
        {
            return decimal.Round(value, 2, MidpointRounding.AwayFromZero) + 0.00m;
        }

        /// <summary>
        /// Institution and workplace references are "#" plus the key without blanks.
        /// </summary>
        public static string BuildID(string key)
        {
            return "#" + key.Replace(" ", string.Empty);
        }

        #endregion

        #region rows

        public static DataRow GetPerson(IDataAccess db, string pid)
        {
            return db.Tbl("Per").AsEnumerable().First(p => p.Field<string>("Pid") == pid);
        }

        public static DataRow GetDeduction(IDataAccess db, string code)
        {
            return db.Tbl("Ded").AsEnumerable().First(d => d.Field<string>("Code") == code);
        }

        public static DataRow GetInstitution(IDataAccess db, int id)
        {
            return db.Tbl("Ins").AsEnumerable().First(i => i.Field<int>("Id") == id);
        }

        public static DataRow GetInstitutionFromDeduction(IDataAccess db, string code)
        {
            return GetInstitution(db, GetDeduction(db, code).Field<int>("InsId"));
        }

        /// <summary>
        /// The company's QST number at the canton's tax office, or null when none is stored.
        /// </summary>
        public static string GetQstIdForCanton(IDataAccess db, CantonAddressType canton)
        {
            return db.Tbl("Ins").AsEnumerable()
                .Where(i => i.Field<string>("QstKt") == canton.ToString())
                .Select(i => i.Field<string>("CustomerNum")).FirstOrDefault();
        }

        /// <summary>
        /// Null for a country code that is not in the country table.
        /// </summary>
        public static string GetCountryFullName(IDataAccess db, string code)
        {
            return GetCountry(db, code)?.Field<string>("Name");
        }

        public static string GetShortCountryCode(IDataAccess db, string code)
        {
            return GetCountry(db, code)?.Field<string>("Short");
        }

        private static DataRow GetCountry(IDataAccess db, string code)
        {
            return db.Tbl("Cty").AsEnumerable().FirstOrDefault(c => c.Field<string>("Code") == code);
        }

        #endregion

        #region person

        /// <summary>
        /// Not married nor in a registered partnership, with a child.
        /// </summary>
        public static bool GetIsPersonSingleParent(IDataAccess db, string pid)
        {
            CivilStatusType status = MapCivilStatus(Convert.ToInt32(GetPerson(db, pid).Field<string>("CivStat")));
            return status != CivilStatusType.A && status != CivilStatusType.E
                && db.Tbl("Fam").AsEnumerable().Any(f => f.Field<string>("Pid") == pid);
        }

        /// <summary>
        /// Concubinage is declared for a single parent with a child that counts in the month
        /// (born by its end, counting to its start or open).
        /// </summary>
        public static bool GetConcubinageNeeded(IDataAccess db, string pid, DateTime qstMonth)
        {
            return GetIsPersonSingleParent(db, pid) && db.Tbl("Fam").AsEnumerable()
                .Where(f => f.Field<string>("Pid") == pid)
                .Any(f => f.Field<DateTime>("Birthday") <= qstMonth.ConvertToLastDayOfMonth() && GetRowDateMax(f, "EinbQstTo") >= qstMonth.ConvertToFirstDayOfMonth());
        }

        /// <summary>
        /// Per.Gender: 1001 male; every other code counts as female.
        /// </summary>
        public static string GetGender(int gender)
        {
            return gender == (int)PersonGenderEnum.MALE ? "M" : "F";
        }

        /// <summary>
        /// Per.Language is a Windows LCID; its primary language decides (English is kept, other
        /// languages give German).
        /// </summary>
        public static LanguageCodeType GetLanguageCodeFromLcid(int lcid)
        {
            switch (lcid & 0x3ff)
            {
                case 0x0c:
                    return LanguageCodeType.fr;
                case 0x10:
                    return LanguageCodeType.it;
                case 0x09:
                    return LanguageCodeType.en;
                default:
                    return LanguageCodeType.de;
            }
        }

        public static LanguageCodeType GetLanguageCode(Language language)
        {
            switch (language)
            {
                case Language.FR:
                    return LanguageCodeType.fr;
                case Language.IT:
                    return LanguageCodeType.it;
                default:
                    return LanguageCodeType.de;
            }
        }

        #endregion

        #region cantons and codes

        /// <summary>
        /// A two-letter canton code; anything else throws FormatException.
        /// </summary>
        public static CantonAddressType GetKanton(string code)
        {
            if (code == null || !System.Enum.IsDefined(typeof(CantonAddressType), code))
            {
                throw new FormatException("Unknown canton code '" + code + "'");
            }
            return (CantonAddressType)System.Enum.Parse(typeof(CantonAddressType), code);
        }

        /// <summary>
        /// A two-letter canton code; anything else (empty, abroad) gives EX.
        /// </summary>
        public static CantonAndEXType GetKantonAndEx(string code)
        {
            return code != null && System.Enum.IsDefined(typeof(CantonAddressType), code)
                ? (CantonAndEXType)System.Enum.Parse(typeof(CantonAndEXType), code) : CantonAndEXType.EX;
        }

        /// <summary>
        /// Per.CivStat: 0 unknown, 1 single, 2 married, 3 widowed, 4 divorced, 5 separated, 6
        /// registered partnership, 7 dissolved partnership (the schema order); other codes count
        /// as unknown.
        /// </summary>
        public static CivilStatusType MapCivilStatus(int code)
        {
            return MapCode<CivilStatusType>(code + 1) ?? CivilStatusType.Item0;
        }

        /// <summary>
        /// Per.Konfession: 1 roman catholic, 2 christ catholic, 3 reformed evangelical, 4 jewish
        /// community; anything else is other or none.
        /// </summary>
        public static DenominationType MapDenomination(string code)
        {
            int value;
            return (int.TryParse(code, out value) ? MapCode<DenominationType>(value) : null) ?? DenominationType.otherOrNone;
        }

        /// <summary>
        /// Qhi.EntryReason: 1 entry into the company, 2 becomes liable to QST, 3 entry into the
        /// canton, 4 others; 0 none.
        /// </summary>
        public static DeclarationCategoryReasonEntryType? MapEntryReason(int code)
        {
            return MapCode<DeclarationCategoryReasonEntryType>(code);
        }

        /// <summary>
        /// Qhi.WithdrawReason: 1 departure, 2 out of the canton, 3 naturalization, 4 settlement
        /// permit, 5 others; 0 none.
        /// </summary>
        public static DeclarationCategoryReasonWithdrawalType? MapWithdrawalReason(int code)
        {
            return MapCode<DeclarationCategoryReasonWithdrawalType>(code);
        }

        /// <summary>
        /// Qhi.ChangeReasons holds one bit per reason: 1 civil state, 2 partner's work, 4 children
        /// deduction, 8 church tax, 16 residence, 32 workplace, 64 others.
        /// </summary>
        public static bool IsMutationReasonSet(int reasons, DeclarationCategoryReasonMutationType reason)
        {
            return (reasons & (1 << (int)reason)) != 0;
        }

        /// <summary>
        /// Per.Concubinage: 1 yes, 2 no; 0 none.
        /// </summary>
        public static ConcubinageType? MapConcubinage(int code)
        {
            return MapCode<ConcubinageType>(code);
        }

        /// <summary>
        /// Per.OtherActivity: 1 yes, 2 no; 0 none.
        /// </summary>
        public static OtherActivitiesType? MapOtherActivities(int code)
        {
            return MapCode<OtherActivitiesType>(code);
        }

        /// <summary>
        /// Prm.PayAgreement: 1 individual contract, 2 collective labour contract, 3 public law
        /// contract, 4 no contract; other codes give false.
        /// </summary>
        public static bool GetPayAgreementType(int code, out PayAgreementType payAgreement)
        {
            PayAgreementType? value = MapCode<PayAgreementType>(code);
            payAgreement = value.GetValueOrDefault();
            return value.HasValue;
        }

        /// <summary>
        /// Per.Permit: 1 short term L, 2 annual B, 3 settled C, 4 provisionally admitted F, 5 cross
        /// border G, 6 asylum seeker N, 7 need for protection S, 8 others not Swiss; 0 (Swiss) and
        /// other codes give false.
        /// </summary>
        public static bool GetResidenceCategory(int code, out ResidenceCategoryType category)
        {
            ResidenceCategoryType? value = MapCode<ResidenceCategoryType>(code);
            category = value.GetValueOrDefault();
            return value.HasValue;
        }

        /// <summary>
        /// Payroll codes 1, 2, … stand for the members of the schema enum in schema order; other
        /// codes for none.
        /// </summary>
        private static T? MapCode<T>(int code) where T : struct
        {
            T[] values = (T[])System.Enum.GetValues(typeof(T));
            return code >= 1 && code <= values.Length ? values[code - 1] : (T?)null;
        }

        #endregion

        #region employment

        /// <summary>
        /// The person's entry/exit records that overlap the period, by entry date.
        /// </summary>
        public static IEnumerable<DataRow> GetAllPexRecords(IDataAccess db, string pid, DateTime from, DateTime to)
        {
            return db.Tbl("Pex").AsEnumerable()
                .Where(p => p.Field<string>("Pid") == pid)
                .Where(p => p.Field<DateTime>("Entry") <= to && GetRowDateMax(p, "Exit") >= from)
                .OrderBy(p => p.Field<DateTime>("Entry"));
        }

        public static List<DateTime> GetEntryDatesForPeriod(IDataAccess db, string pid, DateTime from, DateTime to)
        {
            return GetPexDates(db, pid, "Entry", from, to);
        }

        public static List<DateTime> GetExitDatesForPeriod(IDataAccess db, string pid, DateTime from, DateTime to)
        {
            return GetPexDates(db, pid, "Exit", from, to);
        }

        private static List<DateTime> GetPexDates(IDataAccess db, string pid, string column, DateTime from, DateTime to)
        {
            return db.Tbl("Pex").AsEnumerable()
                .Where(p => p.Field<string>("Pid") == pid)
                .Select(p => p.Field<DateTime?>(column))
                .Where(d => d >= from && d <= to)
                .Select(d => d.Value).OrderBy(d => d).ToList();
        }

        public static bool IsPersonEmployedAtDate(IDataAccess db, string pid, DateTime date)
        {
            return GetAllPexRecords(db, pid, date, date).Any();
        }

        public static bool IsPersonEmployedDuringPeriod(IDataAccess db, string pid, TimePeriodType period)
        {
            return GetAllPexRecords(db, pid, period.from, period.until).Any();
        }

        public static DateTime GetCurrentEntryDateByPerson(IDataAccess db, string pid)
        {
            return GetCurrentPexRecord(db, pid).Field<DateTime>("Entry");
        }

        /// <summary>
        /// False, with the default date, while the current employment is open.
        /// </summary>
        public static bool GetCurrentWithdrawalDateByPerson(IDataAccess db, string pid, out DateTime withdrawalDate)
        {
            DateTime? exit = GetCurrentPexRecord(db, pid).Field<DateTime?>("Exit");
            withdrawalDate = exit.GetValueOrDefault();
            return exit.HasValue;
        }

        /// <summary>
        /// The latest employment that began by the end of the declaration year, else the latest
        /// one. Throws when the person has no entry record.
        /// </summary>
        private static DataRow GetCurrentPexRecord(IDataAccess db, string pid)
        {
            var records = db.Tbl("Pex").AsEnumerable()
                .Where(p => p.Field<string>("Pid") == pid)
                .OrderByDescending(p => p.Field<DateTime>("Entry"));
            return records.FirstOrDefault(p => p.Field<DateTime>("Entry") <= Program.ELMMain.YearEnd) ?? records.First();
        }

        /// <summary>
        /// The canton of the last workplace that began by the date, empty when there is none.
        /// </summary>
        public static string GetPostPaymentCanton(IDataAccess db, string pid, DateTime date)
        {
            return db.Tbl("Pwp").AsEnumerable()
                .Where(p => p.Field<string>("Pid") == pid && p.Field<DateTime>("From") <= date)
                .OrderByDescending(p => p.Field<DateTime>("From"))
                .Select(p => p.Field<string>("Canton")).FirstOrDefault() ?? string.Empty;
        }

        public static int GetLeaveEntitlement(IDataAccess db, string pid)
        {
            return GetPerson(db, pid).Field<int?>("LeaveEntitlement") ?? 0;
        }

        #endregion

        #region salaries

        /// <summary>
        /// Sum of the results of the wage types in satList (comma-separated Sat ids, as in
        /// swissdec.par) in the pay periods dated from..to. The results are added as booked; the
        /// wage-type effect (plus/minus) is not applied.
        /// </summary>
        public static decimal GetSalaryValueForPeriod(IDataAccess db, string pid, string satList, DateTime from, DateTime to)
        {
            return GetResults(db, pid, ParseSatList(satList), from, to).Sum(r => r.Field<decimal>("Result"));
        }

        /// <summary>
        /// The non-zero results of the wage types in satList in the pay periods dated from..to.
        /// </summary>
        public static List<decimal> GetSalaryListForPeriod(IDataAccess db, string pid, string satList, DateTime from, DateTime to)
        {
            return GetResults(db, pid, ParseSatList(satList), from, to)
                .Select(r => r.Field<decimal>("Result")).Where(v => v != 0).ToList();
        }

        /// <summary>
        /// Sum of the factors (e.g. hours) of the wage types in the pay periods dated from..to.
        /// </summary>
        public static decimal GetSalaryFactorForPeriod(IDataAccess db, string pid, List<int> satIds, DateTime from, DateTime to)
        {
            return GetResults(db, pid, satIds, from, to).Sum(r => r.Field<decimal?>("Factor") ?? 0);
        }

        public static bool HasPersonSalaryInMonth(IDataAccess db, string pid, DateTime month)
        {
            return db.Tbl("Res").AsEnumerable()
                .Where(r => r.Field<string>("Pid") == pid && r.Field<decimal>("Result") != 0)
                .Any(r => r.Field<DateTime>("PeriodDate") >= month.ConvertToFirstDayOfMonth() && r.Field<DateTime>("PeriodDate") <= month.ConvertToLastDayOfMonth());
        }

        /// <summary>
        /// The factor of the person's latest result, up to the declaration year, of a wage type
        /// marked as activity rate; 0 when there is none.
        /// </summary>
        public static decimal GetActivityRateFromResults(IDataAccess db, string pid)
        {
            var satIds = db.Tbl("Sat").AsEnumerable().Where(s => s.Field<bool>("ActRate")).Select(s => s.Field<int>("Id")).ToList();
            return db.Tbl("Res").AsEnumerable()
                .Where(r => r.Field<string>("Pid") == pid && satIds.Contains(r.Field<int>("SatId")))
                .Where(r => r.Field<DateTime>("PeriodDate") <= Program.ELMMain.YearEnd)
                .OrderBy(r => r.Field<DateTime>("PeriodDate"))
                .Select(r => r.Field<decimal?>("Factor") ?? 0).LastOrDefault();
        }

        private static IEnumerable<DataRow> GetResults(IDataAccess db, string pid, List<int> satIds, DateTime from, DateTime to)
        {
            var prdIds = db.Tbl("Prd").AsEnumerable()
                .Where(p => p.Field<DateTime>("Date") >= from && p.Field<DateTime>("Date") <= to)
                .Select(p => p.Field<int>("Id")).ToList();
            return db.Tbl("Res").AsEnumerable()
                .Where(r => r.Field<string>("Pid") == pid)
                .Where(r => satIds.Contains(r.Field<int>("SatId")) && prdIds.Contains(r.Field<int>("PrdId")));
        }

        private static List<int> ParseSatList(string satList)
        {
            return satList.Split(',').Where(s => s.Trim() != string.Empty).Select(s => int.Parse(s.Trim())).ToList();
        }

        #endregion

        #region withholding tax (QST)

        /// <summary>
        /// The results of the QST taxable salary wage types (swissdec.par 26021).
        /// </summary>
        public static decimal GetQSTTaxableEarningsForPeriod(IDataAccess db, string pid, DateTime from, DateTime to)
        {
            return GetSalaryValueForPeriod(db, pid, Program.ELMMain.Prm.GetValue(ElmParameter.Sat_Qst_TaxSalary), from, to);
        }

        /// <summary>
        /// The tariff code of the person's latest QST month, null without one.
        /// </summary>
        public static string GetLastQstTarifForPerson(IDataAccess db, string pid)
        {
            return GetQstMonths(db, pid).Select(r => r.Field<string>("Code")).LastOrDefault();
        }

        public static decimal GetLastQstTaxrateForPerson(IDataAccess db, string pid, DateTime until)
        {
            return GetLastQstRate(db, pid, until, null);
        }

        public static decimal GetLastQstRateForPersonGE(IDataAccess db, string pid, DateTime until)
        {
            return GetLastQstRate(db, pid, until, CantonAddressType.GE.ToString());
        }

        /// <summary>
        /// The rate in percent (tax over taxable salary) of the person's latest QST month with a
        /// salary up to the date, only in the canton when one is given; 0 without one.
        /// </summary>
        private static decimal GetLastQstRate(IDataAccess db, string pid, DateTime until, string canton)
        {
            DataRow month = GetQstMonths(db, pid)
                .Where(r => r.Field<DateTime>("Date") <= until && r.Field<decimal>("QstSalary") != 0)
                .LastOrDefault(r => canton == null || r.Field<string>("Canton") == canton);
            return month == null ? 0 : month.Field<decimal>("QstAmount") * 100 / month.Field<decimal>("QstSalary");
        }

        /// <summary>
        /// The person's salary and calculated QST rows, by date.
        /// </summary>
        private static IEnumerable<DataRow> GetQstMonths(IDataAccess db, string pid)
        {
            return db.Tbl("Qhi").AsEnumerable()
                .Where(r => r.Field<string>("Pid") == pid)
                .Where(r => r.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || r.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString())
                .OrderBy(r => r.Field<DateTime>("Date"));
        }

        /// <summary>
        /// The cantons with QST rows of anybody dated in the period or corrections calculated in
        /// it, with the cantons of the rows those corrections replace.
        /// </summary>
        public static List<string> GetQstCantonList(IDataAccess db, DateTime from, DateTime to)
        {
            return GetQstCantons(db.Tbl("Qhi").AsEnumerable(), from, to).OrderBy(c => c).ToList();
        }

        /// <summary>
        /// The person's QST cantons of the month, as GetQstCantonList.
        /// </summary>
        public static List<CantonData> CantonListFromHistory(IDataAccess db, string pid, DateTime qstMonth)
        {
            var rows = db.Tbl("Qhi").AsEnumerable().Where(r => r.Field<string>("Pid") == pid);
            return GetQstCantons(rows, qstMonth.ConvertToFirstDayOfMonth(), qstMonth.ConvertToLastDayOfMonth())
                .Select(c => new CantonData { CantonShort = c, CantonType = GetKanton(c) }).ToList();
        }

        private static IEnumerable<string> GetQstCantons(IEnumerable<DataRow> rows, DateTime from, DateTime to)
        {
            Func<DateTime?, bool> inPeriod = d => d >= from && d <= to;
            var corrections = rows.Where(r => inPeriod(r.Field<DateTime?>("DateCalc"))).Select(r => r.Field<int>("Id")).ToList();
            return rows.Where(r => inPeriod(r.Field<DateTime>("Date")) || inPeriod(r.Field<DateTime?>("DateCalc")) || (r.Field<int?>("CorrectionId") is int id && corrections.Contains(id)))
                .Select(r => r.Field<string>("Canton")).Distinct();
        }

        #endregion
    }
}
