/*
 * Collects tax-at-source totals per canton short code in three dictionaries (current month,
 * corrections per month, and period totals) and counts tax-at-source salary records. Callers feed
 * it through AddTotalsCurrentMonth, AddCorrections, AddTotalsYear and
 * IncrementTaxAtSourceSalaryCounter, then DoTotals, DoJob and DoInstitutions build the output
 * arrays. Only cantons present in the current-month dictionary appear in any output; corrections
 * or period totals for other cantons are never emitted. Every output uses "#Kanton" plus the short
 * code as the institution reference, so entries match across the arrays. Output order follows
 * enumeration of the current-month dictionary.
 */
using System.Collections.Generic;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Helper;
using ELMStart.Model;
using ELMStart.Database;

namespace ELMStart.DataProcessing.Totals
{

    /// <summary>
    /// Totaler for calculation related totals
    /// </summary>
    public class QstTotalizer : IQstTotalizer
    {
        /// <summary>
        /// The database is needed only by DoInstitutions to look up each canton's QST id.
        /// </summary>
        public QstTotalizer(IDataAccess db)
        {
            Cantons = new List<CantonData>();
            CurrentMonth = new Dictionary<string, QstSalaryTotals>();
            Corrections = new Dictionary<string, List<QstSalaryTotals>>();
            Year = new Dictionary<string, QstSalaryTotals>();
            Db = db;

            TaxAtSourceTagCounter = 0;
        }
        #region Auto Properties
        /// <summary>
        /// List of all cantons
        /// </summary>
        List<CantonData> Cantons { get; set; }

        /// <summary>
        /// QST totals for current month
        /// </summary>
        Dictionary<string, QstSalaryTotals> CurrentMonth { get; set; }

        /// <summary>
        /// QST totals for corrections
        /// </summary>
        Dictionary<string, List<QstSalaryTotals>> Corrections { get; set; }

        /// <summary>
        /// QST totals for current Period
        /// </summary>
        Dictionary<string, QstSalaryTotals> Year { get; set; }

        /// <summary>
        /// Elm Database
        /// </summary>
        IDataAccess Db { get; set; }

        /// <summary>
        /// Incremented by IncrementTaxAtSourceSalaryCounter and read back by DoSalaryCounters.
        /// </summary>
        uint TaxAtSourceTagCounter { get; set; }
        #endregion

        #region Public Members
        /// <summary>
        /// Add current month totals for canton
        /// </summary>
        /// <param name="totalsCurrent">totals for current month</param>
        /// <param name="canton">canton</param>
        public void AddTotalsCurrentMonth(QstSalaryTotals totalsCurrent, CantonData canton)
        {
            // The first totals for a canton are stored as given; later ones are combined through
            // Add, and the result keeps the Month of the earlier entry.
            if(!CurrentMonth.ContainsKey(canton.CantonShort))
            {
                CurrentMonth.Add(canton.CantonShort, totalsCurrent);
                return;
            }

            // get current data
            QstSalaryTotals current = CurrentMonth[canton.CantonShort];
            // add
            QstSalaryTotals result = current.Add(totalsCurrent);
            // set month
            result.Month = current.Month;
            // replace item
            CurrentMonth[canton.CantonShort] = result;
        }

        /// <summary>
        /// Get QST Totals for current month by canton
        /// </summary>
        /// <param name="canton">Canton</param>
        /// <returns>QST totals for current month</returns>
        public QstSalaryTotals GetCurrentMonth(string canton)
        {
            // Throws KeyNotFoundException for a canton without current-month totals; DoTotals
            // calls it only with existing keys.
            return CurrentMonth[canton];
        }

        public TaxAtSourceTotalsType[] DoTotals()
        {
            List<TaxAtSourceTotalsType> result = new List<TaxAtSourceTotalsType>();

            foreach(string canton in CurrentMonth.Keys)
            {
                QstSalaryTotals current = GetCurrentMonth(canton);
                // Commission goes through Cvt2DecimalForm here, while the correction and period
                // outputs pass it unchanged.
                TaxAtSourceTotalsType totals = new TaxAtSourceTotalsType
                {
                    institutionIDRef = "#Kanton" + canton,
                    TotalMonth = new TaxAtSourceTotalsMonthType
                    {
                        CurrentMonth = current.Month.ToString("yyyy-MM"),
                        TotalTaxableEarning = current.TaxableEarnings,
                        TotalTaxAtSource = current.TaxAtSource,
                        TotalCommission = Tools.Cvt2DecimalForm(current.Commission),
                    },
                    CorrectionMonth = GetCorrections(canton),
                    TotalYear = GetTotalsYear(canton)
                };
                result.Add(totals);
            }

            return result.ToArray();
        }

        public uint DoSalaryCounters()
        {
            // The count of salary records tagged as tax at source.
            return TaxAtSourceTagCounter;
        }

        public void IncrementTaxAtSourceSalaryCounter()
        {
            TaxAtSourceTagCounter++;
        }

        public ControlsMultiType[] DoJob()
        {
            List<ControlsMultiType> result = new List<ControlsMultiType>();

            foreach(string canton in CurrentMonth.Keys)
            {
                ControlsMultiType multicontrols = new ControlsMultiType
                {
                    institutionIDRef = "#Kanton" + canton,
                    ProcessByDistributor = true,
                };
                result.Add(multicontrols);
            }

            return result.ToArray();
        }

        public TaxAtSourceCustomerIdentificationType[] DoInstitutions()
        {
            List<TaxAtSourceCustomerIdentificationType> result = new List<TaxAtSourceCustomerIdentificationType>();
            foreach (string canton in CurrentMonth.Keys)
            {
                // If the database has no QST id for the canton, the identity is built as "QSTID-"
                // plus the canton value's string form.
                CantonAddressType address = Tools.GetKanton(canton);
                string qstId = Tools.GetQstIdForCanton(Db, address);
                TaxAtSourceCustomerIdentificationType customer = new TaxAtSourceCustomerIdentificationType
                {
                    institutionID = "#Kanton" + canton,
                    CantonID = address,
                    CustomerIdentity = string.IsNullOrEmpty(qstId) ? "QSTID-" + address.ToString() : qstId,
                };
                result.Add(customer);
            }
            return result.ToArray();
        }

        public void AddCorrections(QstSalaryTotals correction, CantonData canton)
        {
            // Corrections are grouped per canton, with one entry per distinct month.
            if (!Corrections.ContainsKey(canton.CantonShort))
            {
                List<QstSalaryTotals> list = new List<QstSalaryTotals> { correction };
                Corrections.Add(canton.CantonShort, list);
                return;
            }

            bool exist = false;
            // Works on an array copy; when a month matches, the merged entry is stored in the
            // array and the list is rebuilt from it, otherwise the correction is appended. For
            // example, two March corrections become one March entry with summed amounts, and a
            // later April one adds a second entry.
            QstSalaryTotals[] arr = Corrections[canton.CantonShort].ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                QstSalaryTotals corr = arr[i];
                if (corr.Month == correction.Month)
                {
                    QstSalaryTotals result = corr.Add(correction);
                    result.Month = corr.Month;
                    arr[i] = result;
                    exist = true;
                }
            }
            if (!exist)
                Corrections[canton.CantonShort].Add(correction);
            else
                Corrections[canton.CantonShort] = new List<QstSalaryTotals>(arr);

        }

        public TaxAtSourceTotalsCorrectionMonthType[] GetCorrections(string canton)
        {
            // Returns null rather than an empty array when the canton has no corrections.
            if (!Corrections.ContainsKey(canton))
                return null;

            List<TaxAtSourceTotalsCorrectionMonthType> list = new List<TaxAtSourceTotalsCorrectionMonthType>();

            // Corrections are emitted in the order their months were first added.
            foreach (QstSalaryTotals totals in Corrections[canton])
            {
                TaxAtSourceTotalsCorrectionMonthType current = new TaxAtSourceTotalsCorrectionMonthType
                {
                    Month = totals.Month.ToString("yyyy-MM"),
                    TotalTaxableEarning = totals.TaxableEarnings,
                    TotalTaxAtSource = totals.TaxAtSource,
                    TotalCommission = totals.Commission
                };
                list.Add(current);
            }

            return list.ToArray();
        }

        public void AddTotalsYear(QstSalaryTotals totals, CantonData canton)
        {
            // The first period totals for a canton are stored as given.
            if (!Year.ContainsKey(canton.CantonShort))
            {
                Year.Add(canton.CantonShort, totals);
                return;
            }

            // get current totals
            QstSalaryTotals current = Year[canton.CantonShort];
            // add
            QstSalaryTotals result = current.Add(totals);
            // Unlike the current-month merge, Month is not copied back, so the result keeps
            // whatever Add produces.
            Year[canton.CantonShort] = result;
        }

        public TaxAtSourceTotalsPeriodType GetTotalsYear(string canton)
        {
            // Returns null when the canton has no period totals.
            if (!Year.ContainsKey(canton))
                return null;

            QstSalaryTotals totals = Year[canton];
            TaxAtSourceTotalsPeriodType tot = new TaxAtSourceTotalsPeriodType
            {
                Period = totals.Period,
                TotalTaxableEarning = totals.TaxableEarnings,
                TotalTaxAtSource = totals.TaxAtSource,
                TotalCommission = totals.Commission
            };

            return tot;
        }
        #endregion

    }
}
