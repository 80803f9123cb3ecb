using System.Collections.Generic;
using System.Linq;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Enum;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    /// <summary>
    /// UVGZ totals per institution, kept in the same rows as the KTG totals: the master total and,
    /// per insurance code, the totals of the contributory salaries of men and women.
    /// </summary>
    class UvgzTotals : InsuranceTotalsBase
    {
        List<KtgTotalType> m_UvgzList;

        public UvgzTotals(SalaryDeclarationType SD) : base(SD)
        {
            m_UvgzList = new List<KtgTotalType>();
        }

        /// <summary>
        /// Gender MALE adds to the men's total, any other value to the women's.
        /// </summary>
        public void AddTotals(UVGZLAACSalaryType UVGZ, string DeductionCode, int Gender)
        {
            KtgTotalType tot = m_UvgzList.Find(x => x.InstitutionId == UVGZ.institutionIDRef);
            if (tot == null)
            {
                tot = new KtgTotalType { InstitutionId = UVGZ.institutionIDRef, DeductionCode = DeductionCode };
                m_UvgzList.Add(tot);
            }

            GenericCategoryTotalType category = tot.CategoryList.Find(x => x.CategoryCode == UVGZ.UVGZLAACCode);
            if (category == null)
            {
                category = new GenericCategoryTotalType { CategoryCode = UVGZ.UVGZLAACCode, MaleTotal = Tools.Cvt2DecimalForm(0), FemaleTotal = Tools.Cvt2DecimalForm(0) };
                tot.CategoryList.Add(category);
            }

            decimal salary = Tools.Cvt2DecimalForm(UVGZ.UVGZLAACContributorySalary);
            if (Gender == (int)PersonGenderEnum.MALE)
                category.MaleTotal += salary;
            else
                category.FemaleTotal += salary;
            tot.MasterTotal += salary;
        }

        /// <summary>
        /// Institutions in order of their id; only insured codes, in order of the code.
        /// </summary>
        public override void DoTotals()
        {
            m_SD.Company.SalaryTotals.UVGZLAACTotals = Sorted().Select(totals => new UVGZLAACTotalsType
            {
                institutionIDRef = totals.InstitutionId,
                UVGZLAACMasterTotal = totals.MasterTotal,
                UVGZLAACCategoryTotals = totals.CategoryList.Where(x => DataProcessingBase.IsInsured(x.CategoryCode)).OrderBy(x => x.CategoryCode).ToArray()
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

        private IEnumerable<KtgTotalType> Sorted()
        {
            return m_UvgzList.OrderBy(x => x.InstitutionId);
        }
    }
}
