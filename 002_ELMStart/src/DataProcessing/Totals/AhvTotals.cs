using System;
using System.Collections.Generic;
using System.Linq;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    /// <summary>
    /// Provides the functionality to calculate a totals of the all employees for each AHV institution.
    /// The flow is:
    /// 1. Prepare a list of institutions (each institution has a corresponding AHV tota)
    /// 2. Iterate trough persons and collect AHV totals
    /// 3. Create the needed XML objects, which should be added to the schema later
    /// </summary>
    class AhvTotals : InsuranceTotalsBase
    {
        /// <summary>
        /// One entry per AHV institution reference, kept in order of first arrival until SortList
        /// runs.
        /// </summary>
        List<AhvTotalType> m_AhvList;

        public AhvTotals(SalaryDeclarationType SD) : base(SD)
        {
            m_AhvList = new List<AhvTotalType>();
        }

        /// <summary>
        /// Add a AHV records of a to the current totals
        /// </summary>
        /// <param name="AHV">AHV records from one employee</param>
        public void AddTotals(AHVAVSSalaryType AHV, string DeductionCode)
        {
            string InstitutionId = AHV.institutionIDRef;
            AhvTotalType tot = m_AhvList.Find(x => x.InstitutionId == InstitutionId);
            
            if (tot == null)
            {
                tot = new AhvTotalType();
                tot.InstitutionId = InstitutionId;
                tot.Total = new AHVAVSTotalsType();
                tot.Total.institutionIDRef = InstitutionId;
                tot.Total.TotalAHVAVSIncomes = Tools.Cvt2DecimalForm(AHV.AHVAVSIncome);
                tot.Total.TotalAHVAVSOpen = Tools.Cvt2DecimalForm(AHV.AHVAVSOpen);
                tot.Total.TotalALVACIncomes = Tools.Cvt2DecimalForm(AHV.ALVACIncome);
                tot.Total.TotalALVACOpen = Tools.Cvt2DecimalForm(AHV.ALVACOpen);
                tot.Total.TotalALVZACSIncomes = Tools.Cvt2DecimalForm(AHV.ALVZACSIncome);
                tot.DeductionCode = DeductionCode;
                m_AhvList.Add(tot);
                return;
            }
            tot.Total.TotalAHVAVSIncomes += Tools.Cvt2DecimalForm(AHV.AHVAVSIncome);
            tot.Total.TotalAHVAVSOpen += Tools.Cvt2DecimalForm(AHV.AHVAVSOpen);
            tot.Total.TotalALVACIncomes += Tools.Cvt2DecimalForm(AHV.ALVACIncome);
            tot.Total.TotalALVACOpen += Tools.Cvt2DecimalForm(AHV.ALVACOpen);
            tot.Total.TotalALVZACSIncomes += Tools.Cvt2DecimalForm(AHV.ALVZACSIncome);
        }

        /// <summary>
        /// Commit the totals to the schema
        /// </summary>
        public override void DoTotals()
        {
            // The array size must equal the list count, because every list entry fills exactly one
            // slot.
            m_SD.Company.SalaryTotals.AHVAVSTotals = new AHVAVSTotalsType[m_AhvList.Count];

            // Each output method sorts by institution id first, so totals, institutions and jobs
            // come out in the same order no matter which is called first.
            SortList();
            int i = 0;
            foreach (AhvTotalType totals in m_AhvList)
            {
                m_SD.Company.SalaryTotals.AHVAVSTotals[i] = totals.Total;
                i++;
            }
        }


        /// <summary>
        /// Prepares the list of AHV relevant institutions based on the totals information
        /// </summary>
        public AHVAVSCustomerIdentificationType[] DoInstitutions()
        {
            AHVAVSCustomerIdentificationType[] insarr = new AHVAVSCustomerIdentificationType[m_AhvList.Count];

            SortList();
            int idx = 0;
            foreach (AhvTotalType totals in m_AhvList)
            {
                //get deduction row
                System.Data.DataRow row = Tools.GetInstitutionFromDeduction(Program.ELMMain.DB, totals.DeductionCode);

                insarr[idx] = new AHVAVSCustomerIdentificationType();

                insarr[idx].institutionID = totals.InstitutionId;
                // Branch and customer numbers come from the institution row found through the
                // deduction code stored with the first record for this institution.
                insarr[idx].AKCCBranchNumber = row["VersNum"].ToString();
                insarr[idx].AKCCCustomerNumber = row["CustomerNum"].ToString();
                idx++;
            }
            return insarr;
        }

        public ControlsMultiType[] DoJobs()
        {
            ControlsMultiType[] jobs = new ControlsMultiType[m_AhvList.Count];

            SortList();
            int idx = 0;
            foreach (AhvTotalType totals in m_AhvList)
            {
                jobs[idx] = new ControlsMultiType();
                jobs[idx].institutionIDRef = totals.InstitutionId;
                jobs[idx].ProcessByDistributor = true;
                idx++;
            }
            return jobs;
        }

        /// <summary>
        /// Sort the internal list of institutions
        /// </summary>
        private void SortList()
        {
            m_AhvList.Sort(delegate (AhvTotalType x, AhvTotalType y)
            {
                // Ordinal or culture comparison follows string.CompareTo, which is
                // culture-sensitive.
                return x.InstitutionId.CompareTo(y.InstitutionId);
            });
        }

        /// <summary>
        /// Helper class for internal management of totals
        /// </summary>
        public class AhvTotalType
        {
            public string           InstitutionId;
            public AHVAVSTotalsType Total;
            public string           DeductionCode;

            public AhvTotalType()
            {
                InstitutionId = string.Empty;
                Total = null;
                DeductionCode = string.Empty;
            }
        }
    }
}
