/*
 * Fits a from/to period into a reference year read from Program.ELMMain, either the current year
 * or the one before it. Each public method sets all five fields, runs _DefinePeriod, and then
 * reads back the bounds, which may have been narrowed. Because every call overwrites this state,
 * no result depends on an earlier call.
 */
using System;
using ELMStart.Model;

namespace ELMStart.Helper
{
    public class PeriodHandling
    {
        private DateTime m_YearStart;
        private DateTime m_YearEnd;
        private DateTime m_From;
        private DateTime m_To;
        private bool m_bAdjustPeriodToYear;

        public PeriodHandling()
        {
            m_YearStart = DateTime.MinValue;
            m_From = DateTime.MinValue;
            m_YearEnd = DateTime.MaxValue;
            m_To = DateTime.MaxValue;
            m_bAdjustPeriodToYear = true;
        }


        /// <summary>
        /// Returns false when the period lies wholly before YearStart or wholly after YearEnd. In
        /// that case it returns before clamping, so From and To stay as they were. The bounds are
        /// inclusive: a period that ends exactly on YearStart still counts. When adjustment is on,
        /// a start before the year moves up to YearStart and an end after the year moves down to
        /// YearEnd. For example, a period from two months before the year to its middle comes back
        /// starting at YearStart.
        /// </summary>
        private bool _DefinePeriod()
        {
            if (DateTime.Compare(m_From, m_YearEnd) > 0)
                return false;

            if (DateTime.Compare(m_To, m_YearStart) < 0)
                return false;


            if (m_bAdjustPeriodToYear)
            {
                if (DateTime.Compare(m_From, m_YearStart) < 0)
                    m_From = m_YearStart;

                if (DateTime.Compare(m_To, m_YearEnd) > 0)
                    m_To = m_YearEnd;
            }

            return true;           
        }


        /// <summary>
        /// Writes the adjusted bounds back through the ref parameters and returns whether the
        /// period touches the current year.
        /// </summary>
        public bool DefinePeriodTransmitterYear(ref DateTime From, ref DateTime To, bool AdjustPeriodsToTransmitterYear = true)
        {
            m_From = From;
            m_To = To;

            m_YearStart = Program.ELMMain.YearStart;
            m_YearEnd = Program.ELMMain.YearEnd;

            m_bAdjustPeriodToYear = AdjustPeriodsToTransmitterYear;

            bool bRet = _DefinePeriod();

            From = m_From;
            To = m_To;

            return bRet;
        }


        public bool DefinePeriodPreviousYear(ref DateTime From, ref DateTime To, bool AdjustPeriodsToPreviousYear = true)
        {
            m_From = From;
            m_To = To;

            // Both ends of the reference year move back one year through AddYears.
            m_YearStart = Program.ELMMain.YearStart.AddYears(-1);
            m_YearEnd = Program.ELMMain.YearEnd.AddYears(-1);

            m_bAdjustPeriodToYear = AdjustPeriodsToPreviousYear;

            bool bRet = _DefinePeriod();

            From = m_From;
            To = m_To;

            return bRet;
        }



        /// <summary>
        /// Returns null when the period misses the year. Otherwise it returns a new InsurancePeriod
        /// with the adjusted bounds, and the caller's values are left untouched.
        /// </summary>
        public InsurancePeriod DefinePeriodInsurance(DateTime From, DateTime To, bool AdjustPeriodsToTransmitterYear = true)
        {
            m_From = From;
            m_To = To;

            m_YearStart = Program.ELMMain.YearStart;
            m_YearEnd = Program.ELMMain.YearEnd;

            m_bAdjustPeriodToYear = AdjustPeriodsToTransmitterYear;

            if (_DefinePeriod())
            {
                var oRet = new InsurancePeriod();
                oRet.From = m_From;
                oRet.To = m_To;

                return oRet;
            }

            return null;
        }


    }

}
