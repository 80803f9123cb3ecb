using System;
using System.Collections.Generic;
using System.Linq;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    /// <summary>
    /// UVG totals per institution: per branch the occupational (BU) and non-occupational (NBU)
    /// totals of the contributory salaries of men and women, the master total of the gross
    /// salaries and the number of men and women.
    /// </summary>
    class UvgTotals : InsuranceTotalsBase
    {
        List<UvgTotalType> m_UvgList;

        /// <summary>
        /// The insured salaries handed in, each with whether its person is a man.
        /// </summary>
        Dictionary<UVGLAASalaryType, bool> m_Insured;

        public UvgTotals(SalaryDeclarationType SD) : base(SD)
        {
            m_UvgList = new List<UvgTotalType>();
            m_Insured = new Dictionary<UVGLAASalaryType, bool>();
        }

        /// <summary>
        /// The code's letter is the branch, its digit the cover: every insured code counts towards
        /// BU, digits 1 and 2 also towards NBU, 3 (occupational accidents only) does not.
        /// </summary>
        public void AddTotals(UVGLAASalaryType UVG, string DeductionCode, bool isMale, DateTime from, DateTime to)
        {
            UvgTotalType tot = m_UvgList.Find(x => x.InstitutionId == UVG.institutionIDRef);
            if (tot == null)
            {
                tot = new UvgTotalType { InstitutionId = UVG.institutionIDRef, DeductionCode = DeductionCode };
                m_UvgList.Add(tot);
            }

            string branchId = UVG.UVGLAACode.Substring(0, 1);
            UVGLAABranchTotalType branch = tot.BranchList.Find(x => x.BranchIdentifier == branchId);
            if (branch == null)
            {
                branch = new UVGLAABranchTotalType { BranchIdentifier = branchId, MaleTotals = NewSexTotals(), FemaleTotals = NewSexTotals() };
                tot.BranchList.Add(branch);
            }

            UVGLAABranchSexTotalsType sexTotals = isMale ? branch.MaleTotals : branch.FemaleTotals;
            decimal salary = Tools.Cvt2DecimalForm(UVG.UVGLAAContributorySalary);
            sexTotals.BUAPTotal += salary;
            if (UVG.UVGLAACode.Substring(1, 1) != "3")
            {
                sexTotals.NBUBUANPAPTotal += salary;
            }
            tot.MasterTotal += Tools.Cvt2DecimalForm(UVG.UVGLAAGrossSalary);
            m_Insured[UVG] = isMale;
        }

        /// <summary>
        /// Institutions in order of their id, branches in order of their letter. A person counts
        /// once per institution, however many insured periods the staff entry holds there.
        /// </summary>
        public override void DoTotals()
        {
            foreach (UvgTotalType totals in m_UvgList)
            {
                List<bool> isMalePerPerson = m_SD.Company.Staff
                    .Select(p => p?.UVGLAASalaries?.FirstOrDefault(x => x.institutionIDRef == totals.InstitutionId && m_Insured.ContainsKey(x)))
                    .Where(x => x != null).Select(x => m_Insured[x]).ToList();
                totals.NumberOfMalePersons = isMalePerPerson.Count(x => x);
                totals.NumberOfFemalePersons = isMalePerPerson.Count(x => !x);
            }

            m_SD.Company.SalaryTotals.UVGLAATotals = Sorted().Select(totals => new UVGLAATotalsType
            {
                institutionIDRef = totals.InstitutionId,
                UVGLAABranchTotals = totals.BranchList.OrderBy(x => x.BranchIdentifier).ToArray(),
                UVGLAAMasterTotal = totals.MasterTotal,
                NumberOfMalePersons = totals.NumberOfMalePersons,
                NumberOfFemalePersons = totals.NumberOfFemalePersons
            }).ToArray();
        }

        public GenericCustomerIdentificationMultiType[] DoInstitutions()
        {
            return Sorted().Select(x => GenericInstitution(x.InstitutionId, x.DeductionCode)).ToArray();
        }

        public ControlsMultiType[] DoJobs()
        {
            return Sorted().Select(x => Job(x.InstitutionId)).ToArray();
        }

        private static UVGLAABranchSexTotalsType NewSexTotals()
        {
            return new UVGLAABranchSexTotalsType { BUAPTotal = Tools.Cvt2DecimalForm(0), NBUBUANPAPTotal = Tools.Cvt2DecimalForm(0) };
        }

        private IEnumerable<UvgTotalType> Sorted()
        {
            return m_UvgList.OrderBy(x => x.InstitutionId);
        }
    }
}
