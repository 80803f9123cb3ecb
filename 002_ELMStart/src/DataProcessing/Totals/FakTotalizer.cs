/*
 * Accumulates FAK contribution figures per institution across employees and turns them into schema
 * objects. AddTotals is called once per employee FAK record and keys it by institution reference.
 * The first record for an institution creates an entry holding its deduction code and canton;
 * later records only add their amounts. DoTotals, DoInstitutions and DoJobs each sort the shared
 * list by institution id before building their arrays, so all three list institutions in the same
 * order. DoTotals writes into the salary declaration held by the base class, while the other two
 * return new arrays.
 */
using System;
using System.Collections.Generic;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    public class FakTotalType
    {
        public string InstitutionId;
        public TotalFAKCAFPerCantonType TotalPerCanton;
        /// <summary>
        /// Taken from the first record seen for the institution; later records do not change it,
        /// and DoInstitutions uses it to look up the branch and customer numbers.
        /// </summary>
        public string DeductionCode;

        public FakTotalType()
        {
            InstitutionId = string.Empty;
            TotalPerCanton = null;
            DeductionCode = string.Empty;
        }
    }

    /// <summary>
    /// Provides the functionality to calculate a totals of the all employees for each FAK institution.
    /// The flow is:
    /// 1. Prepare a list of institutions (each institution has a corresponding FAK total)
    /// 2. Iterate trough persons and collect FAK totals
    /// 3. Create the needed XML objects, which should be added to the schema later
    /// </summary>
    class FakTotals : InsuranceTotalsBase
    {
        List<FakTotalType> m_FakList;

        public FakTotals(SalaryDeclarationType SD) : base(SD)
        {
            m_FakList = new List<FakTotalType>();
        }

        public void AddTotals(FAKCAFSalaryType FAK, string DeductionCode)
        {
            string InstitutionId = FAK.institutionIDRef;
            CantonAndEXType Canton = FAK.FAKCAFWorkplaceCanton;
            decimal ContributorySalary = FAK.FAKCAFContributorySalary;
            // A missing supplement element counts as zero, so every record adds a value to the
            // supplement total.
            decimal FamilyIncomeSupple = (FAK.FAKCAFFamilyIncomeSupplement == null) ? Tools.Cvt2DecimalForm(0) : (decimal)FAK.FAKCAFFamilyIncomeSupplement.Item;

            FakTotalType tot = m_FakList.Find(x => x.InstitutionId == InstitutionId);

            if (tot == null)
            {
                tot = new FakTotalType();
                tot.InstitutionId = InstitutionId;
                tot.TotalPerCanton = new TotalFAKCAFPerCantonType();
                tot.TotalPerCanton.TotalFAKCAFContributorySalary = ContributorySalary;
                tot.TotalPerCanton.TotalFAKCAFFamilyIncomeSupplement = FamilyIncomeSupple;
                // Set so the supplement total is written out even when it is zero.
                tot.TotalPerCanton.TotalFAKCAFFamilyIncomeSupplementSpecified = true;
                // The canton comes only from the first record; later records for the same
                // institution add into this one total whatever their workplace canton.
                tot.TotalPerCanton.Canton = Canton;
                tot.DeductionCode = DeductionCode;
                m_FakList.Add(tot);
                return;
            }
            // Only the two amounts accumulate, for example contributory salaries 5000 and 3000
            // give 8000.
            tot.TotalPerCanton.TotalFAKCAFContributorySalary += ContributorySalary;
            tot.TotalPerCanton.TotalFAKCAFFamilyIncomeSupplement += FamilyIncomeSupple;
        }

        public override void DoTotals()
        {
            m_SD.Company.SalaryTotals.FAKCAFTotals = new FAKCAFTotalsType[m_FakList.Count];

            // Sorts the shared list in place with a culture-sensitive string comparison on the
            // institution id.
            SortList();
            int i = 0;
            foreach (FakTotalType totals in m_FakList)
            {
                m_SD.Company.SalaryTotals.FAKCAFTotals[i] = new FAKCAFTotalsType();
                m_SD.Company.SalaryTotals.FAKCAFTotals[i].institutionIDRef = totals.InstitutionId;
                // Each institution gets exactly one per-canton entry, the object built up in
                // AddTotals.
                m_SD.Company.SalaryTotals.FAKCAFTotals[i].TotalFAKCAFPerCanton = new TotalFAKCAFPerCantonType[1];
                m_SD.Company.SalaryTotals.FAKCAFTotals[i].TotalFAKCAFPerCanton[0] = totals.TotalPerCanton;
                i++;
            }
        }

        public FAKCAFCustomerIdentificationType[] DoInstitutions()
        {
            FAKCAFCustomerIdentificationType[] insarr = new FAKCAFCustomerIdentificationType[m_FakList.Count];

            SortList();
            int idx = 0;
            foreach (FakTotalType totals in m_FakList)
            {
                //get deduction row
                System.Data.DataRow row = Tools.GetInstitutionFromDeduction(Program.ELMMain.DB, totals.DeductionCode);
                insarr[idx] = new FAKCAFCustomerIdentificationType();

                insarr[idx].institutionID = totals.InstitutionId;
                // Branch and customer numbers come from the VersNum and CustomerNum columns of the
                // row found through the deduction code.
                insarr[idx].FAKCAFBranchNumber = row["VersNum"].ToString();
                insarr[idx].FAKCAFCustomerNumber = row["CustomerNum"].ToString();
                idx++;
            }
            return insarr;
        }

        public ControlsMultiType[] DoJobs()
        {
            ControlsMultiType[] jobs = new ControlsMultiType[m_FakList.Count];

            SortList();
            int idx = 0;
            foreach (FakTotalType totals in m_FakList)
            {
                jobs[idx] = new ControlsMultiType();
                jobs[idx].institutionIDRef = totals.InstitutionId;
                // Every institution is marked for processing by the distributor.
                jobs[idx].ProcessByDistributor = true;
                idx++;
            }
            return jobs;
        }

        private void SortList()
        {
            m_FakList.Sort(delegate(FakTotalType x, FakTotalType y)
            {
                return x.InstitutionId.CompareTo(y.InstitutionId);
            });
        }       
    }
}
