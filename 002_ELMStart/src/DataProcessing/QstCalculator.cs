/*
 * Reads one person's withholding-tax data from in-memory tables (Qhi history rows, Per person
 * data, Fam children, Pqs, Pwp, Sat and Res) and turns it into values and declaration types,
 * mostly through the Tools mappers. Every query filters on Pid, so Pid must be set before any
 * call, and one instance serves one person at a time. Monthly figures come from Qhi rows of the
 * Salary and Calculated record types, while Correction rows are linked to the Salary rows whose
 * CorrectionId points at them. GetCorrectionRecords tries CheckForCantonExit first and falls back
 * to RegularCorrections; both build each group through CorrectionGroupFromRows.
 * GetPeriodsForCanton builds one record per month through HistoryRecordsWithCorrections and
 * PickCalcOrCorrection, merges the months into periods, and then moves each period's bounds to
 * entry and exit dates.
 */
using ELMStart.DataProcessing.Base;
using ELMStart.Database;
using ELMStart.Helper;
using ELMStart.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ELMStart.DataProcessing
{
    public class QstCalculator : IQstCalculator
    {
        /// <summary>
        /// Source of every table read here; each query calls Tbl again and filters the rows in
        /// memory with LINQ.
        /// </summary>
        private readonly IDataAccess db;

        public QstCalculator(IDataAccess db)
        {
            this.db = db;
        }

        /// <summary>
        /// Can be set from outside but only read inside the class. Every query compares its table's
        /// Pid column with this value, so changing it switches all later calls on the same instance
        /// to another person.
        /// </summary>
        public string Pid { private get; set; }

        /// <summary>
        /// Picks the person's Qhi rows in the canton from January of qstMonth's year up to and
        /// including qstMonth's month, newest first, and returns the MunId of the newest one. A
        /// null MunId and an empty result both give 0. Example: qstMonth is March 2023 and there
        /// are rows for January and March, so the March value wins; a row from December 2022 is
        /// ignored because the year must match.
        /// </summary>
        public int GetMunicipalityId(CantonData canton, DateTime qstMonth)
        {
            var munId = db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid).Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month <= qstMonth.Month)
                .Where(row => row.Field<string>("Canton") == canton.CantonShort).OrderByDescending(row => row.Field<DateTime>("Date")).Select(row =>
                    row.Field<int?>("MunId") ?? 0);

            if (munId.Count() > 0)
            {
                return munId.First();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a one-element array [canton] when the person lives in Switzerland ("CHE").
        /// Otherwise it returns [short country code, KindOfResidenceType]. Salary rows of the month
        /// are preferred and Calculated rows are read only when no Salary row exists; null means
        /// neither was found.
        /// </summary>
        public object[] GetResidence(DateTime qstMonth)
        {
            List<Object> result = new List<object>();

            // The query is deferred and is re-run by each Count and First. The fallback below can
            // reassign it because both anonymous types have the same property names, types and
            // order, so the compiler treats them as one type.
            var residences =
                db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                    .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                    .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                    .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString()).Select(
                        row =>
                            new
                            {
                                Kt = row.Field<string>("Canton"),
                                Country = row.Field<string>("CtyCode"),
                                ResidenceType = row.Field<string>("PermRetType"),
                                Address1WeeklyAddress = row.Field<string>("StreetWeek"),
                                Address2WeeklyAddress = row.Field<string>("ComplementWeek"),
                                ZipCodeWeeklyAddress = row.Field<string>("ZipCodeWeek"),
                                TownWeeklyAddress = row.Field<string>("TownWeek"),
                                CountryWeeklyAddress = row.Field<string>("CtyCodeWeek")
                            });

            if (residences.Count() == 0)
            {
                residences =
                    db.Tbl("Qhi").AsEnumerable()
                        .Where(row => row.Field<string>("Pid") == Pid)
                        .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                        .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                        .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString()).Select(
                            row =>
                                new
                                {
                                    Kt = row.Field<string>("Canton"),
                                    Country = row.Field<string>("CtyCode"),
                                    ResidenceType = row.Field<string>("PermRetType"),
                                    Address1WeeklyAddress = row.Field<string>("StreetWeek"),
                                    Address2WeeklyAddress = row.Field<string>("ComplementWeek"),
                                    ZipCodeWeeklyAddress = row.Field<string>("ZipCodeWeek"),
                                    TownWeeklyAddress = row.Field<string>("TownWeek"),
                                    CountryWeeklyAddress = row.Field<string>("CtyCodeWeek")
                                });

                if (residences.Count() == 0)
                {
                    return null;
                }
            }

            // Only the first matching row is used; no ordering is applied, so table order decides
            // when a month has several rows.
            var data = residences.First();
            // The row's CtyCode must be filled, because Equals is called on it.
            if (data.Country.Equals("CHE"))
            {
                result.Add(Tools.GetKanton(data.Kt));
            }
            else
            {
                result.Add(Tools.GetShortCountryCode(db, data.Country));

                KindOfResidenceType ktr = new KindOfResidenceType();
                // PermRetType is stored as text; Convert.ToInt32 turns a null string into 0. The
                // values 0 and 1 give the empty marker, and any other value gives the weekly
                // address built from the *Week columns.
                var kindOfResidenceId = Convert.ToInt32(data.ResidenceType);
                if (kindOfResidenceId == 1 || kindOfResidenceId == 0)
                {
                    ktr.Item = new EmptyType1();
                }
                else
                {
                    AddressType weeklyAddress = new AddressType
                    {
                        Street = data.Address1WeeklyAddress,
                        ComplementaryLine = data.Address2WeeklyAddress,
                        ZIPCode = data.ZipCodeWeeklyAddress,
                        City = data.TownWeeklyAddress,
                        Country = Tools.GetCountryFullName(db, data.CountryWeeklyAddress)

                    };
                    ktr.Item = weeklyAddress;
                    
                }

                result.Add(ktr);
            }

            return result.ToArray();
        }
        /// <summary>
        /// Takes the first Per row of the person and maps its Konfession text. A Per row must
        /// exist, because First throws InvalidOperationException on an empty sequence; the same
        /// holds for every Per getter below.
        /// </summary>
        public DenominationType GetDenomination()
        {
            return Tools.MapDenomination((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("Konfession")).First());
        }

        public CivilStatusType GetCivilStatus()
        {
            // CivStat is stored as text and converted to int before mapping; a null value converts
            // to 0.
            return Tools.MapCivilStatus(Convert.ToInt32((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("CivStat")).First()));
        }

        /// <summary>
        /// True when any Qhi row of the person dated on or after the program's year start names
        /// this canton. Record type and CorrectionId are not checked, so corrected and correction
        /// rows count as well.
        /// </summary>
        public bool HasRecapForCanton(CantonData canton)
        {
            return
                (from table in db.Tbl("Qhi").AsEnumerable().Where(table => table.Field<string>("Pid") == Pid).Where(table => table.Field<DateTime>("Date") >= Program.ELMMain.YearStart) select table.Field<string>("Canton")).Distinct().Contains(canton.CantonShort);
        }

        /// <summary>
        /// Considers only Salary rows of this canton in qstMonth's month and uses the
        /// earliest-dated one. A null EntryReason is mapped as 0, and null is returned when the
        /// month has no such row.
        /// </summary>
        public DeclarationCategoryReasonEntryType? GetEntryReason(CantonData canton, DateTime qstMonth)
        {
            var reasons = db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString())
                .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                .OrderBy(row => row.Field<DateTime>("Date")).Select(row => row.Field<int?>("EntryReason") ?? 0);
            if (reasons.Count() == 0)
            {
                return null;
            }

            return Tools.MapEntryReason(reasons.First());
        }

        /// <summary>
        /// Unlike the entry and withdrawal reasons, this ignores the canton. It takes the earliest
        /// Salary or Calculated row of the month and lets Tools.IsMutationReasonSet test its
        /// ChangeReasons value (null read as 0) against the given reason. With no row the answer is
        /// false.
        /// </summary>
        public bool HasMutationReason(DeclarationCategoryReasonMutationType reason, DateTime qstMonth)
        {
            var reasons = db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                .Where(
                    row =>
                        row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString() ||
                        row.Field<string>("RecordType") == ((int) RecordType.Calculated).ToString())
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                .OrderBy(row => row.Field<DateTime>("Date")).Select(row => row.Field<int?>("ChangeReasons") ?? 0);
            if (reasons.Count() == 0)
            {
                return false;
            }

            return Tools.IsMutationReasonSet(reasons.First(), reason);
        }

        public DeclarationCategoryReasonWithdrawalType? GetWithdrawalReason(CantonData canton, DateTime qstMonth)
        {
            // There is no OrderBy here, so with several rows in the month the first in table order
            // supplies the reason. A null WithdrawReason is mapped as 0.
            var reasons = db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                .Where(
                    row =>
                        row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString() ||
                        row.Field<string>("RecordType") == ((int) RecordType.Calculated).ToString())
                .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                .Select(row => row.Field<int?>("WithdrawReason") ?? 0);
            if (reasons.Count() == 0)
            {
                return null;
            }

            return Tools.MapWithdrawalReason(reasons.First());
        }

        /// <summary>
        /// The range must contain at least one exit date for the person, since First throws when
        /// Tools returns none.
        /// </summary>
        public DateTime GetExitDate(DateTime from, DateTime to)
        {
            return Tools.GetExitDatesForPeriod(db, Pid, from, to).First();
        }

        public SocialInsuranceIdentificationType GetSocialInsuranceIdentificationPartner()
        {
            String ssn = (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstSocialSecNbrPartner")).First();
            // Only a null number gives null; any other string, even an empty one, is wrapped.
            if (ssn != null)
            {
                return new SocialInsuranceIdentificationType {Item = ssn};
            }

            return null;
        }

        public String GetLastNamePartner()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstNamePartner")).First();
        }

        public String GetFirstNamePartner()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstFirstNamePartner")).First();
        }

        public DateTime GetDateOfBirthPartner()
        {
            // The column is read through the row indexer and ToString, so a DBNull value becomes
            // empty text instead of throwing. Empty text gives DateTime.MinValue as the no-date
            // result, and other text is parsed with the current culture.
            var dobraw = (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table).First()["QstBirthdatePartner"].ToString();
            DateTime result = DateTime.MinValue;
            if (dobraw.Count() > 0)
            {
                result = Convert.ToDateTime(dobraw);
            }

            return result;
        }

        /// <summary>
        /// Returns the Id of every Fam row of the person in table order; the list is empty when the
        /// person has no children. The Ids feed the child getters below.
        /// </summary>
        public List<int> GetChildList()
        {
            var children = db.Tbl("Fam").AsEnumerable().Where(table => table.Field<string>("Pid") == Pid);
            var result = new List<int>();
            foreach (var row in children)
            {
                result.Add(row.Field<int>("Id"));
            }

            return result;
        }
        public String GetChildFirstName(int childId)
        {
            // The child getters look a child up by Id alone, without Pid. This one and
            // GetChildLastName throw when the Id is missing.
            return (from table in db.Tbl("Fam").AsEnumerable().Where(table => table.Field<int>("Id") == childId) select table.Field<string>("FirstName")).First();
        }
        public String GetChildLastName(int childId)
        {
            return (from table in db.Tbl("Fam").AsEnumerable().Where(table => table.Field<int>("Id") == childId) select table.Field<string>("Name")).First();
        }
        public DateTime? GetChildBirthdate(int childId)
        {
            // Birthday is read as a non-nullable DateTime, so a row with an empty Birthday throws
            // instead of returning null. Null is returned only when no row has this Id.
            var result = (from table in db.Tbl("Fam").AsEnumerable().Where(table => table.Field<int>("Id") == childId) select table.Field<DateTime>("Birthday"));
            if (result.Count() == 0)
            {
                return null;
            }

            return result.First();
        }
        /// <summary>
        /// Returns the first day of the month after birth. Example: born 2023-05-17, AddMonths(1)
        /// gives 2023-06-17, and the day reset gives 2023-06-01. Born 2023-01-31, AddMonths clamps
        /// to 2023-02-28 and the result is 2023-02-01; a December birth rolls into January of the
        /// next year.
        /// </summary>
        public DateTime? GetChildStartDate(int childId)
        {
            var fromRes = (from table in db.Tbl("Fam").AsEnumerable().Where(table => table.Field<int>("Id") == childId) select table.Field<DateTime>("Birthday"));
            if (fromRes.Count() == 0)
            {
                return null;
            }
            var from = fromRes.First();
            from = from.AddMonths(1);
            from = new DateTime(from.Year, from.Month, 1);

            return from;
        }
        public DateTime? GetChildEndDate(int childId)
        {
            // An empty EinbQstTo becomes default(DateTime), that is 0001-01-01. The method
            // therefore returns that value for an existing child without an end date, and null
            // only when the Id is not found.
            var endRes =
                from table in db.Tbl("Fam").AsEnumerable().Where(table => table.Field<int>("Id") == childId)
                select table.Field<DateTime?>("EinbQstTo") ?? default(DateTime);
            if (endRes.Count() == 0)
            {
                return null;
            }
            return endRes.First();

        }

        public bool GetIsSeparateAddress()
        {
            // QstSepAddress is read as a non-nullable bool, so the column must be filled.
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<bool>("QstSepAddress")).First();
        }

        public String GetStreetSeparateAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstStreetPartner")).First();
        }

        public String GetComplementaryLineSeparateAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstCompLinePartner")).First();
        }

        public String GetZipCodeSeparateAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstZipPartner")).First();
        }

        public String GetCitySeparateAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstCityPartner")).First();
        }

        public String GetCountrySeparateAddress()
        {
            // The stored code is translated to a full country name, the form the other address
            // getters do not need since they return raw text.
            var code =
                (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("QstCtryCdPartner")).First();


            return Tools.GetCountryFullName(db, code);
        }

        public String GetStreetResidenceAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("Address1")).First();
        }

        /// <summary>
        /// Turns the person's monthly records into tax-code periods for one canton. The first month
        /// opens a period. A gap of missing months closes the period when any missing month has the
        /// person not employed or has a salary. With considerTaxCodeChange, a record that differs
        /// from the open period (by EqualTo) starts a new period; otherwise the record extends it.
        /// Example: A in January, A in February, A in April, with the person not employed in March,
        /// gives January–February and April. If the person was employed in March without salary,
        /// the result is one period from January to April.
        /// </summary>
        public List<TaxCodePeriodItem> GetPeriodsForCanton(DateTime qstMonth, CantonData canton, bool considerTaxCodeChange)
        {
            // The records come one per month, ascending, from the program's year start to
            // qstMonth, so only the month numbers are compared below.
            List<CorrectionRecord> corRecs = this.HistoryRecordsWithCorrections(qstMonth, canton);

            List<TaxCodePeriodItem> newPeriods = new List<TaxCodePeriodItem>();

            // This placeholder is replaced by the first record; it is never added to the result.
            TaxCodePeriodItem current = new TaxCodePeriodItem();
            // Zero means no record has been seen yet; real months run from 1 to 12, so the value
            // cannot collide with one.
            int prev_month = 0;
            foreach (CorrectionRecord item in corRecs)
            {
                TaxCodePeriodItem monthPeriod = new TaxCodePeriodItem(item);

                if (prev_month == 0)
                {
                    monthPeriod.Period.until = monthPeriod.Period.from.ConvertToLastDayOfMonth();
                    newPeriods.Add(monthPeriod);
                    current = monthPeriod;
                    prev_month = monthPeriod.Period.from.Month;
                }
                else
                {
                    if (prev_month < (monthPeriod.Period.from.Month - 1))
                    {
                        // Checks each missing month between the previous record and this one,
                        // using the current record's year and day of month. The first month that
                        // is not employed or has a salary closes the open period at the end of the
                        // previous record's month and starts a new period with this record; the
                        // break stops further checks.
                        for (int i = prev_month + 1; i < monthPeriod.Period.from.Month; i++)
                        {
                            if (!Tools.IsPersonEmployedAtDate(this.db, this.Pid, new DateTime(monthPeriod.Period.from.Year, i, monthPeriod.Period.from.Day)) ||
                                Tools.HasPersonSalaryInMonth(this.db, this.Pid, new DateTime(monthPeriod.Period.from.Year, i, monthPeriod.Period.from.Day)))
                            {
                                // The closing date is built from Program.ELMMain.Year rather than
                                // from the record's own year.
                                current.Period.until = new DateTime(Program.ELMMain.Year, prev_month, 1).ConvertToLastDayOfMonth();
                                newPeriods.Add(monthPeriod);
                                current = monthPeriod;
                                break;
                            }
                        }
                    }

                    // When the same entry was already added by the gap check, current equals
                    // monthPeriod here, so no second period is opened for it.
                    if (considerTaxCodeChange == true && current.EqualTo(monthPeriod) == false)
                    {
                        current.Period.until = new DateTime(Program.ELMMain.Year, prev_month, 1).ConvertToLastDayOfMonth();
                        newPeriods.Add(monthPeriod);
                        current = monthPeriod;
                    }
                    else
                    {
                        // The open period is extended to the last day of this record's month.
                        current.Period.until = monthPeriod.Period.from.ConvertToLastDayOfMonth();
                    }
                    prev_month = monthPeriod.Period.from.Month;
                }
            }


            // The until values so far are month ends. This pass moves each bound to the first
            // entry or exit date found in the period, or else to the first and last day of its
            // months.
            foreach (TaxCodePeriodItem item in newPeriods)
            {
                item.Period.from = this.PeriodStartDate(item.Period);
                item.Period.until = this.PeriodEndDate(item.Period);
            }

            return newPeriods;
        }

        public String GetComplementaryLineResidenceAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("Address2")).First();
        }

        public String GetZipCodeResidenceAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("ZipCode")).First();
        }

        public String GetCityResidenceAddress()
        {
            return (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("Town")).First();
        }

        public String GetCountryResidenceAddress()
        {
            var code =
                (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("CtyCode")).First();


            return Tools.GetCountryFullName(db, code);
        }

        public Int32 GetIncomeTypePartner()
        {
            // The text value is converted to int, and null converts to 0.
            return Convert.ToInt32((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("IncomeTypePartner")).First());
        }

        public String WorkdaysInCHCumulative(TimePeriodType period, CantonData canton)
        {
            // Sums DaysInCH of the person's uncorrected Qhi rows of any record type in this canton
            // within the period, skipping rows whose PermRetType equals the Income value. A null
            // DaysInCH counts as 0.
            var days = db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("PermRetType") != ((int) PermRetType.Income).ToString())
                .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                .Where(row => row.Field<DateTime>("Date") >= period.from)
                .Where(row => row.Field<DateTime>("Date") <= period.until)
                .Where(row => row.Field<int?>("CorrectionId") == null)
                .Select(row => row.Field<int?>("DaysInCH") ?? 0);
            // With no rows the value is null, and a sum of 0 is also reported as null (see below).
            // Any other sum is returned as decimal digits.
            if (days.Count() == 0)
            {
                return null;
            }
            else
            {
                //it is possible to leave the field empty for the workDaysSwitzerlandCumulative parameter and also there must not appear any 0 in it.
                int result = days.Sum();
                if (result == 0)
                {
                    return null;
                }

                return result.ToString();
            }
        }

        public EmptyType1 GetAnnuity()
        {
            // Returns the empty marker type when the Annuity flag is true and null otherwise, so
            // the element can be left out.
            if ((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<bool>("Annuity")).First() == true)
            {
                return new EmptyType1();
            }

            return null;
        }

        public EmploymentType GetEmployment()
        {
            // A true Sideline flag maps to lessThan8HoursPerWeek and false maps to other.
            if ((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<bool>("Sideline")).First() == true)
            {
                return EmploymentType.lessThan8HoursPerWeek;
            }

            return EmploymentType. other;
        }

        public OtherActivitiesType? GetOtherActivities()
        {
            // The text value is converted to int. Zero, or a null value that converts to 0, gives
            // null; other values go to the mapper.
            int result = Convert.ToInt32((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("OtherActivity")).First());
            if (result == 0)
            {
                return null;
            }

            return Tools.MapOtherActivities(result);
        }

        public ConcubinageType? GetConcubinage(DateTime qstMonth)
        {
            // The Concubinage column is read and mapped only when Tools reports it is needed for
            // the month; otherwise the result is null.
            if (Tools.GetConcubinageNeeded(db, Pid, qstMonth) == false)
            {
                return null;
            }

            return Tools.MapConcubinage(Convert.ToInt32((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("Concubinage")).First()));
        }

        public EmploymentType GetEmploymentPartner()
        {
            // A JobTypePartner value of exactly 1 maps to other. Every other value, including a
            // null that converts to 0, maps to lessThan8HoursPerWeek.
            if (
                Convert.ToInt32((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("JobTypePartner")).First()) == 1)
            {
                return EmploymentType. other;
            }

            return EmploymentType.lessThan8HoursPerWeek;
        }

        public CantonAndEXType GetWorkplacePartner()
        {
            return
                Tools.GetKantonAndEx((from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table.Field<string>("WorkCantonPart")).First());
        }

        public DateTime GetStartPartner()
        {
            // Reads the value through the row indexer and ToString, so an empty DBNull column
            // gives empty text and DateTime.MinValue. GetEndPartner below works the same way.
            var fromRaw = (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table).First()["WorkPartnerFrom"].ToString();
            DateTime result = DateTime.MinValue;
            if (fromRaw.Count() > 0)
            {
                result = Convert.ToDateTime(fromRaw);
            }

            return result;
        }

        public DateTime GetEndPartner()
        {
            var toRaw = (from table in db.Tbl("Per").AsEnumerable() where table.Field<string>("Pid") == Pid select table).First()["WorkPartnerTo"].ToString();
            DateTime result = DateTime.MinValue;
            if (toRaw.Count() > 0) 
            {
                result = Convert.ToDateTime(toRaw);
            }

            return result;
        }

        public EmptyType1 HasGrantTaxCode(DateTime qstMonth)
        {
            // Takes the person's Pqs rows that started on or before qstMonth, have HasSpecialCode
            // set and have no To date. It then parses the PredefCat text of the first such row.
            var resList = db.Tbl("Pqs").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<DateTime>("From") <= qstMonth)
                .Where(row => row.Field<bool>("HasSpecialCode"))
                .Where(row => row.Field<DateTime?>("To") == null)
                .Select(row => row.Field<string>("PredefCat"));
            if (resList.Count() == 0)
            {
                return null;
            }

            // int.Parse throws on null or non-numeric text, so PredefCat of the selected row must
            // hold a number. Only the value 4 yields the marker; any other value gives null.
            int raw = int.Parse(resList.First());
            if (raw == 4)
            {
                return new EmptyType1();

            }
            return null;
        }

        public string GetWorkplaceId(CantonData canton, DateTime qst_Month)
        {
            DateTime keyDate;
            // When the month's withdrawal reason is outOfCanton, the workplace of the previous
            // month is looked up instead of the current one.
            var wit = this.GetWithdrawalReason(canton, qst_Month);
            if (wit == DeclarationCategoryReasonWithdrawalType.outOfCanton)
            {
                keyDate = qst_Month.AddMonths(-1);
            }
            else
            {
                keyDate = qst_Month;
            }

            // Takes Pwp rows that began by the last day of keyDate's month and are still open or
            // end on or after keyDate itself. Example: qst_Month 2023-05-01 with outOfCanton gives
            // keyDate 2023-04-01, so rows with From up to 2023-04-30 and To null or from
            // 2023-04-01 on match.
            var places = db.Tbl("Pwp").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<DateTime>("From") <= keyDate.ConvertToLastDayOfMonth())
                .Where(row => (row.Field<DateTime?>("To") ?? keyDate) >= keyDate)
                .Select(row => row.Field<int>("WpId"));
            
            if (places.Count() == 0)
            {
                return null;
            }

            // The first matching WpId is returned with a "#" prefix, and null is returned when no
            // workplace matches.
            return $"#{places.First()}";
        }

        public String GetSpecialCode(DateTime qstMonth)
        {
            // No canton filter is applied: the first Salary or Calculated row of the month
            // supplies QstPredefCat.
            var result = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString())
                .Select(row => row.Field<string>("QstPredefCat"));
            if (result.Count() > 0)
            {
                return result.First();
            }
            else
            {
                return "0"; //return "0" if there isn´t any result
            }
        }

        public decimal GetRecapFigureForCanton(TimePeriodType period, CantonData canton, int figure)
        {
            // Only uncorrected rows of any record type in this canton and date range are summed. A
            // null CorrectionId marks a row with no correction linked to it.
            var records = from row in db.Tbl("Qhi").AsEnumerable()
                          where row.Field<string>("Pid") == Pid
                          where row.Field<DateTime>("Date") >= period.@from
                          where row.Field<DateTime>("Date") <= period.until
                          where row.Field<int?>("CorrectionId") == null
                          where row.Field<string>("Canton") == canton.CantonShort
                          select row;

            decimal result = 0;
            foreach (var corRec in records)
            {
                // Figure 1 sums QstSalary, 2 sums QstAmount and 10000 sums QstInkasso (null read
                // as 0). Any other figure adds nothing, so the result is 0.
                if (figure == 1)
                {
                    result += corRec.Field<decimal>("QstSalary");
                }
                else if (figure == 2)
                {
                    result += corRec.Field<decimal>("QstAmount");
                }
                else if (figure == 10000)
                {
                    result += corRec.Field<decimal?>("QstInkasso") ?? 0;
                }
            }

            return Tools.Cvt2DecimalForm(result);

        }

        public decimal GetSalaryRecapByFigure(TimePeriodType period, CantonData canton, int taxFigure)
        {
            // Serves only as a guard: unless the person has an uncorrected Qhi row in this canton
            // and range, the answer is 0.00 without reading Res.
            var check = from row in db.Tbl("Qhi").AsEnumerable()
                        where row.Field<string>("Pid") == Pid
                        where row.Field<DateTime>("Date") >= period.@from
                        where row.Field<DateTime>("Date") <= period.until
                        where row.Field<string>("Canton") == canton.CantonShort
                        where row.Field<int?>("CorrectionId") == null
                        select row;
            if (check.Count() == 0)
            {
                return 0.00M;
            }

            // Collects every Sat Id whose QstDetail text equals the figure number. The Res results
            // of each Id are then summed for the person over the period's PeriodDate range. The
            // Res rows carry no canton filter, so once the guard passes they count regardless of
            // canton.
            var qstRelatedIds = (from row in db.Tbl("Sat").AsEnumerable()
                where row.Field<string>("QstDetail") == taxFigure.ToString()
                select row.Field<int>("Id")).ToArray();
            decimal total = 0;
            foreach (var salaryId in qstRelatedIds)
            {
                var results = from row in db.Tbl("Res").AsEnumerable()
                    where row.Field<string>("Pid") == Pid
                    where row.Field<int>("SatId") == salaryId
                    where row.Field<DateTime>("PeriodDate") >= period.@from
                    where row.Field<DateTime>("PeriodDate") <= period.until
                    select row.Field<decimal>("Result");

                total += results.Sum();
            }
            
            return Tools.Cvt2DecimalForm(total);
        }

        public string GetQstCode(DateTime qstMonth)
        {
            // Like GetSpecialCode, this ignores the canton and returns the Code of the first
            // Salary or Calculated row of the month, or null.
            var result = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month)
                .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString())
                .Select(row => row.Field<string>("Code"));
            if (result.Count() > 0)
            {
                return result.First();
            }
            else
            {
                return null;
            }
        }

        public decimal GetTaxableEarning(CantonData canton, DateTime qst_Month)
        {
            // Sums QstSalary of all Salary and Calculated rows of this canton in the month. Rows
            // with a CorrectionId are included here, unlike in the recap methods.
            var res = from row in db.Tbl("Qhi").AsEnumerable()
                      where row.Field<string>("Pid") == Pid
                      where row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString()
                      where row.Field<string>("Canton") == canton.CantonShort
                      where row.Field<DateTime>("Date").Year == qst_Month.Year
                      where row.Field<DateTime>("Date").Month == qst_Month.Month
                      select row.Field<decimal>("QstSalary");
            if (res.Count() > 0)
            {
                return res.Sum();
            }

            return 0.00M;
        }

        public decimal GetAscertainedTaxableEarning(CantonData canton, DateTime qst_Month)
        {
            // Rows are ordered newest date first. The loop returns the first QstAscertainedSalary
            // above zero, so a later zero entry is skipped in favour of an earlier positive one.
            // Example: 0 on the 20th and 3000 on the 5th gives 3000; all zeros, or no rows, give
            // 0.00.
            var res = from row in db.Tbl("Qhi").AsEnumerable()
                      where row.Field<string>("Pid") == Pid
                      where row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString()
                      where row.Field<string>("Canton") == canton.CantonShort
                      where row.Field<DateTime>("Date").Year == qst_Month.Year
                      where row.Field<DateTime>("Date").Month == qst_Month.Month
                      orderby row.Field<DateTime>("Date") descending
                      select row.Field<decimal>("QstAscertainedSalary");
            if (res.Count() > 0)
            {
                for (int i = 0; i < res.Count(); i++)
                {
                    //reihenfolge vom tag mit grösstem insert wird benützt
                    if (res.ElementAt(i) > 0.00M)
                    {
                        return res.ElementAt(i);
                    }

                }
            }
            else
            {
                return 0.00M;
            }

            return 0.00M;
        }

        public decimal GetTaxAtSource(CantonData canton, DateTime qst_Month)
        {
            var res = from row in db.Tbl("Qhi").AsEnumerable()
                      where row.Field<string>("Pid") == Pid
                      where row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString()
                      where row.Field<string>("Canton") == canton.CantonShort
                      where row.Field<DateTime>("Date").Year == qst_Month.Year
                      where row.Field<DateTime>("Date").Month == qst_Month.Month
                      select row.Field<decimal>("QstAmount");
            if (res.Count() > 0)
            {
                return res.Sum();
            }

            return 0.00M;
        }

        public decimal GetComission(DateTime qstMonth, CantonData canton)
        {
            // A null QstInkasso is read as 0 before the Salary and Calculated rows of the canton
            // and month are summed.
            var res = from row in db.Tbl("Qhi").AsEnumerable()
                      where row.Field<string>("Pid") == Pid
                      where row.Field<DateTime>("Date").Year == qstMonth.Year
                      where row.Field<DateTime>("Date").Month == qstMonth.Month
                      where row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString()
                      where row.Field<string>("Canton") == canton.CantonShort
                      select row.Field<decimal?>("QstInkasso") ?? 0;
            if (res.Count() > 0)
            {
                return res.Sum();
            }

            return 0.00M;
        }

        public List<CantonData> CantonList(DateTime qstMonth)
        {
            return Tools.CantonListFromHistory(db, Pid, qstMonth);
        }

        public CantonData CantonByDateFromHistory(DateTime keyDate)
        {
            // Takes the first Salary or Calculated row of keyDate's month. If it has no
            // correction, its own canton is returned. If it has one, the canton of the Qhi row
            // whose Id equals the CorrectionId is returned.
            var result =
                (from row in db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<string>("Pid") == Pid)
                    .Where(
                        row =>
                            row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString() ||
                            row.Field<string>("RecordType") == ((int) RecordType.Calculated).ToString())
                    .Where(row => row.Field<DateTime>("Date").Year == keyDate.Year)
                    .Where(row => row.Field<DateTime>("Date").Month == keyDate.Month)
                    select row).Select(
                    row =>
                        new {Canton = row.Field<string>("Canton"), CorrId = row.Field<int?>("CorrectionId") ?? 0});
            // Null means the month has no Salary or Calculated row for the person.
            if (result.Count() == 0)
            {
                return null;
            }
            else
            {
                if (result.First().CorrId == 0)
                {
                    var canRes = new CantonData
                    {
                        CantonShort = result.First().Canton,
                        CantonType = Tools.GetKanton(result.First().Canton)
                    };
                    return canRes;
                }
                else
                {
                    //if correction, get old canton acc to correction
                    var cantOrig = (from row in db.Tbl("Qhi").AsEnumerable().Where(row => row.Field<int>("Id") == result.First().CorrId) select row.Field<string>("Canton")).First();
                    var canRes = new CantonData
                    {
                        CantonShort = cantOrig,
                        CantonType = Tools.GetKanton(cantOrig)
                    };
                    return canRes;
                }
            }
        }

        public decimal GetLastTaxRate(DateTime until)
        {
            return Tools.Cvt2DecimalForm(Tools.GetLastQstTaxrateForPerson(db, Pid, until));
        }

        /// <summary>
        /// Returns null when neither lookup finds anything. CheckForCantonExit also returns null
        /// when an exit correction has no salary row in this canton, which lets the regular
        /// corrections be tried instead.
        /// </summary>
        public CorrectionRecordGroup[] GetCorrectionRecords(DateTime keyDate, CantonData canton)
        {
            //first check corrections of this month that belong to another canton (exit from the current canton)
            var exitCorrections = CheckForCantonExit(keyDate, canton);
            if (exitCorrections != null)
            {
                return exitCorrections;
            }

            //check regular corrections
            var regularCor = RegularCorrections(keyDate, canton);
            return regularCor;
        }

        /// <summary>
        /// Returns the first entry date of the person within qstMonth through its month end, or the
        /// first day of the month when there is none.
        /// </summary>
        public DateTime GetValidAsOfEntry(DateTime qstMonth)
        {
            TimePeriodType tpt = new TimePeriodType
            {
                from = qstMonth,
                until = qstMonth.ConvertToLastDayOfMonth()
            };
            return this.PeriodStartDate(tpt);
        }

        public bool HasPostpaymentSpecial(DateTime qstMonth)
        {
            // True when the person has a Res row with SatId 500 and a Result of exactly 2 whose
            // PeriodDate falls within qstMonth's calendar month.
            var res = db.Tbl("Res").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<int>("SatId") == 500)
                .Where(row => row.Field<decimal>("Result") == 2)
                .Where(row => row.Field<DateTime>("PeriodDate") >= qstMonth.ConvertToFirstDayOfMonth())
                .Where(row => row.Field<DateTime>("PeriodDate") <= qstMonth.ConvertToLastDayOfMonth());
            if (res.Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region privateHelpers

        /// <summary>
        /// Builds one old/new pair for a correction. Old takes its month, canton, code, category
        /// and reasons from the first uncorrected row, which callers order by Date so it is the
        /// earliest. Its amounts are sums over all uncorrected rows. New copies the correction
        /// row's own values. The uncorrected sequence must not be empty; both callers check that
        /// before calling. Example: salary rows of 3000 and 500 give an old TaxableEarnings of
        /// 3500.
        /// </summary>
        private CorrectionRecordGroup CorrectionGroupFromRows(IEnumerable<DataRow> uncorrectedRecords,
            DataRow correctionRecord)
        {
            DataRow row = uncorrectedRecords.First();
            decimal qstSalary = 0;
            decimal qstAscSalary = 0;
            decimal qstAmount = 0;
            decimal qstInkasso = 0;
            foreach (var item in uncorrectedRecords)
            {
                qstSalary += item.Field<decimal>("QstSalary");
                qstAscSalary += item.Field<decimal>("QstAscertainedSalary");
                qstAmount += item.Field<decimal>("QstAmount");
                qstInkasso += item.Field<decimal?>("QstInkasso") ?? 0;
            }

            CorrectionRecordGroup group = new CorrectionRecordGroup();
            // The group is confirm-only when the correction's CorrectionType text is "2".
            group.ConfirmOnly = correctionRecord.Field<string>("CorrectionType") == 2.ToString();
            group.ReasonsValidOf = this.GetReasonValidAsOfForCorrection(correctionRecord);
            group.Old = new CorrectionRecord
            {
                Month = row.Field<DateTime>("Date"),
                Canton = row.Field<string>("Canton"),
                TaxCode = row.Field<string>("Code"),
                PredefinedCategory = row.Field<string>("QstPredefCat"),
                EntryReason = row.Field<int?>("EntryReason") ?? 0,
                MutationReasons = row.Field<int?>("ChangeReasons") ?? 0,
                WithdrawlReason = row.Field<int?>("WithdrawReason") ?? 0,
                TaxableEarnings = qstSalary,
                AscertainedEarning = qstAscSalary,
                TaxAmount = qstAmount,
                TaxCommission = qstInkasso
            };
            group.New = new CorrectionRecord
            {
                Month = correctionRecord.Field<DateTime>("Date"),
                Canton = correctionRecord.Field<string>("Canton"),
                TaxCode = correctionRecord.Field<string>("Code"),
                PredefinedCategory = correctionRecord.Field<string>("QstPredefCat"),
                EntryReason = correctionRecord.Field<int?>("EntryReason") ?? 0,
                MutationReasons = correctionRecord.Field<int?>("ChangeReasons") ?? 0,
                WithdrawlReason = correctionRecord.Field<int?>("WithdrawReason") ?? 0,
                TaxableEarnings = correctionRecord.Field<decimal>("QstSalary"),
                AscertainedEarning = correctionRecord.Field<decimal>("QstAscertainedSalary"),
                TaxAmount = correctionRecord.Field<decimal>("QstAmount"),
                TaxCommission = correctionRecord.Field<decimal?>("QstInkasso") ?? 0
            };
            return group;
        }

        /// <summary>
        /// Walks back through earlier Correction rows of the person, newest first, to find where an
        /// unbroken chain of the same ChangeReasons starts. The i-th row is shifted forward by i
        /// months. When that lands in the correction's month and year, equal reasons move the
        /// result back to that row's date and different reasons stop the walk. Example: a
        /// correction in May with earlier ones in April (1 month → May, same reasons) and March (2
        /// months → May, same) gives March. One in January (3 months → April) is then skipped.
        /// </summary>
        private DateTime GetReasonValidAsOfForCorrection(DataRow correctionRecord)
        {
            DateTime original = correctionRecord.Field<DateTime>("Date");
            var earlierCorrections = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Correction).ToString())
                .Where(row => row.Field<DateTime>("Date") < correctionRecord.Field<DateTime>("Date"))
                .OrderByDescending(row => row.Field<DateTime>("Date"));
            // Without earlier corrections, the correction's own date is the answer.
            if (earlierCorrections.Count() == 0)
            {
                return original;
            }

            int i = 0;
            foreach (var item in earlierCorrections)
            {
                // i counts every earlier row, including rows that do not line up, so a skipped row
                // still shifts the rows after it by one more month.
                i++;
                var investigatedDate = item.Field<DateTime>("Date");
                investigatedDate = investigatedDate.AddMonths(i);
                if (investigatedDate.Month == correctionRecord.Field<DateTime>("Date").Month)
                {
                    if (investigatedDate.Year == correctionRecord.Field<DateTime>("Date").Year)
                    {
                        if (item.Field<int?>("ChangeReasons") != correctionRecord.Field<int?>("ChangeReasons"))
                        {
                            break;
                        }
                        else
                        {
                            original = item.Field<DateTime>("Date");
                        }
                    }
                }
            }

            return original;
        }

        private CorrectionRecordGroup[] RegularCorrections(DateTime keyDate, CantonData canton)
        {
            // Regular corrections are Synchronized Correction rows of this canton whose DateCalc
            // falls in keyDate's month. Null is returned when there is none.
            var corrections = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int) RecordType.Correction).ToString())
                .Where(row => row.Field<string>("State") == ((int)CorrectionState.Synchronized).ToString())
                .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                .Where(row => row.Field<DateTime>("DateCalc").Year == keyDate.Year)
                .Where(row => row.Field<DateTime>("DateCalc").Month == keyDate.Month);
            if (corrections.Count() == 0)
            {
                return null;
            }

            List<CorrectionRecordGroup> responseList = new List<CorrectionRecordGroup>();
            foreach (var correction in corrections)
            {
                // Finds the Salary rows that point to this correction, in any canton, earliest
                // first. The null check must come before Field<int>, which throws on a DBNull
                // CorrectionId.
                var uncorrected = db.Tbl("Qhi").AsEnumerable()
                    .Where(row => row.Field<string>("Pid") == Pid)
                    .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString())
                    .Where(row => row.Field<int?>("CorrectionId") != null)
                    .Where(row => row.Field<int>("CorrectionId") == correction.Field<int>("Id")).OrderBy(row => row.Field<DateTime>("Date"));
                // Every regular correction must have at least one salary row pointing at it;
                // otherwise the whole call fails with an exception naming the person, canton and
                // month.
                if (uncorrected.Count() == 0)
                {
                    throw new Exception("There was a correction record with no corresponding salary record.\n" +
                                        $"Pid: {Pid}, canton: {canton.CantonShort}, month: {keyDate}");
                }
                var group = this.CorrectionGroupFromRows(uncorrected, correction);
                responseList.Add(group);
            }

            return responseList.ToArray();
        }

        private CorrectionRecordGroup[] CheckForCantonExit(DateTime keyDate, CantonData canton)
        {
            // Takes Correction rows of the person whose canton differs from the requested one and
            // whose DateCalc is in keyDate's month, in any State. The salary rows behind them must
            // lie in the requested canton, which marks the person leaving that canton.
            var exitCorrection = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Correction).ToString())
                .Where(row => row.Field<string>("Canton") != canton.CantonShort)
                .Where(row => row.Field<DateTime>("DateCalc").Year == keyDate.Year)
                .Where(row => row.Field<DateTime>("DateCalc").Month == keyDate.Month)
                .OrderBy(row => row.Field<DateTime>("DateCalc"));
            if (exitCorrection.Count() == 0)
            {
                return null;
            }

            List<CorrectionRecordGroup> responseList = new List<CorrectionRecordGroup>();
            foreach (var correction in exitCorrection)
            {
                var uncorrected = db.Tbl("Qhi").AsEnumerable()
                    .Where(row => row.Field<string>("Pid") == Pid)
                    .Where(row => row.Field<string>("RecordType") == ((int)RecordType.Salary).ToString())
                    .Where(row => row.Field<int?>("CorrectionId") != null)
                    .Where(row => row.Field<int>("CorrectionId") == correction.Field<int>("Id"))
                    .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                    .OrderBy(row => row.Field<DateTime>("Date"));
                if (uncorrected.Count() == 0)
                {
                    // One correction without salary rows in this canton discards the groups
                    // already collected for other corrections as well.
                    return null; //nothing found: the function will be called again for the correct canton
                }
                var group = this.CorrectionGroupFromRows(uncorrected, correction);
                responseList.Add(group);
            }

            if (responseList.Count() >= 0)
            {
                return responseList.ToArray();
            }
            return null;
        }

        private List<CorrectionRecord> HistoryRecordsWithCorrections(DateTime qstMonth, CantonData canton)
        {
            // The range runs from the program's year start through the last day of qstMonth's
            // month.
            DateTime endDate = new DateTime(qstMonth.Year, qstMonth.Month, DateTime.DaysInMonth(qstMonth.Year, qstMonth.Month));
            var corrected = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString())
                .Where(row => row.Field<DateTime>("Date") >= Program.ELMMain.YearStart)
                .Where(row => row.Field<DateTime>("Date") <= endDate)
                .OrderBy(row => row.Field<DateTime>("Date")); 
            int lastMonth = 0;
            List<CorrectionRecord> respList = new List<CorrectionRecord>();
            foreach (var item in corrected)
            {
                // Each salary row is replaced by its synchronized correction when one applies, or
                // dropped when neither the correction nor the row is in this canton.
                var pickedRow = PickCalcOrCorrection(item, canton);
                if (pickedRow != null)
                {
                    int item_month = item.Field<DateTime>("Date").Month;
                    // Only the first picked row of each month number is kept. lastMonth changes
                    // only after a pick, so a dropped first row lets a later row of the same month
                    // supply the entry. The entry's Month comes from the salary row, while canton,
                    // code and category come from the picked row.
                    if (lastMonth != item_month)
                    {
                        var newEntry = new CorrectionRecord
                        {
                            Month = item.Field<DateTime>("Date"),
                            Canton = pickedRow.Field<string>("Canton"),
                            TaxCode = pickedRow.Field<string>("Code"),
                            PredefinedCategory = pickedRow.Field<string>("QstPredefCat")
                        };
                        respList.Add(newEntry);
                    }
                    lastMonth = item_month;
                }
            }

            return respList;
        }

        /// <summary>
        /// A row without a correction is returned when it is in the canton and null otherwise. A
        /// corrected row is replaced by its correction only when that correction is Synchronized
        /// and in this canton. Otherwise the original row counts, again only if it is in the
        /// canton.
        /// </summary>
        private DataRow PickCalcOrCorrection(DataRow calc, CantonData canton)
        {
            int correctionId = calc.Field<int?>("CorrectionId") ?? 0;
            if (correctionId == 0)
            {
                return calc.Field<string>("Canton") == canton.CantonShort ? calc : null;
            }
            else
            {
                var synccRes = db.Tbl("Qhi").AsEnumerable()
                    .Where(corr => corr.Field<int>("Id") == correctionId)
                    .Where(corr => corr.Field<string>("State") == ((int)CorrectionState.Synchronized).ToString())
                    .Where(corr => corr.Field<string>("Canton") == canton.CantonShort);
                if (synccRes.Count() > 0)
                {
                    return synccRes.First();
                }
                else
                {
                    return calc.Field<string>("Canton") == canton.CantonShort ? calc : null;
                }

            }
        }

        private DateTime PeriodStartDate(TimePeriodType period)
        {
            // Uses the first entry date Tools finds between the period bounds, or the first day of
            // the from month when there is none.
            var res = Tools.GetEntryDatesForPeriod(this.db, this.Pid, period.from, period.until);
            if (res.Count > 0)
            {
                return res.First();
            }

            return period.from.ConvertToFirstDayOfMonth();
        }

        private DateTime PeriodEndDate(TimePeriodType period)
        {
            // Uses the first exit date Tools finds between the period bounds, or the last day of
            // the until month when there is none.
            var res = Tools.GetExitDatesForPeriod(this.db, this.Pid, period.from, period.until);
            if (res.Count > 0)
            {
                return res.First();
            }

            return period.until.ConvertToLastDayOfMonth();
        }

        public bool CheckConditionsForCurrent(CantonData canton, DateTime qstMonth)
        {
            // Counts every Salary or Calculated row of this canton in the month, corrected ones
            // included. Any such row makes the result true.
            int count = db.Tbl("Qhi").AsEnumerable()
                .Where(row => row.Field<string>("Pid") == Pid)
                .Where(row => row.Field<string>("RecordType") == ((int) RecordType.Salary).ToString() || row.Field<string>("RecordType") == ((int)RecordType.Calculated).ToString())
                .Where(row => row.Field<string>("Canton") == canton.CantonShort)
                .Where(row => row.Field<DateTime>("Date").Year == qstMonth.Year)
                .Where(row => row.Field<DateTime>("Date").Month == qstMonth.Month).Count();
            if (count > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

    }
}
