/*
 * Accumulates KTG contributory salaries per institution, with a master total and per-category
 * subtotals split by gender. AddTotals is called per employee record with that person's gender; it
 * finds or creates the institution entry and passes the amount to _HandleCategory, which finds or
 * creates the category entry and hands it to _SetMaleFemaleSalary to add to the male or female
 * side. DoTotals writes the institution totals into the salary declaration, DoInstitutions reads
 * deduction and institution rows from the database, and DoJobs builds control entries. All three
 * sort the list by institution id first, so their arrays line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELMStart.DataProcessing.Totals.Base;
using ELMStart.Enum;
using ELMStart.Helper;

namespace ELMStart.DataProcessing.Totals
{
    public class KtgTotalType
    {
        public string InstitutionId;
        /// <summary>
        /// One subtotal per distinct category code within this institution.
        /// </summary>
        public List<GenericCategoryTotalType> CategoryList;
        /// <summary>
        /// Sum of every contributory salary for the institution, whatever its category or gender.
        /// </summary>
        public decimal MasterTotal;
        public string DeductionCode;

        public KtgTotalType()
        {
            InstitutionId = string.Empty;
            CategoryList = new List<GenericCategoryTotalType>();
            MasterTotal = Tools.Cvt2DecimalForm(0);
            DeductionCode = string.Empty;
        }
    }

    class KtgTotals : InsuranceTotalsBase
    {
        List<KtgTotalType> m_KtgList;

        public KtgTotals(SalaryDeclarationType SD) : base(SD)
        {
            m_KtgList = new List<KtgTotalType>();
        }

        public void AddTotals(KTGAMCSalaryType KTG, string DeductionCode, int Gender)
        {
            string Institution = KTG.institutionIDRef;
            string Category = KTG.KTGAMCCode;
            decimal ContributorySalary = KTG.KTGAMCContributorySalary;

            KtgTotalType tot = m_KtgList.Find(x => x.InstitutionId == Institution);
            
            if (tot == null)
            {
                tot = new KtgTotalType();
                tot.InstitutionId = Institution;
                // The first record seeds the category list and the master total; the deduction
                // code is never updated after this.
                _HandleCategory(ref tot.CategoryList, Category, ContributorySalary, Gender);
                tot.MasterTotal = Tools.Cvt2DecimalForm(ContributorySalary);
                tot.DeductionCode = DeductionCode;
                m_KtgList.Add(tot);
                return;
            }
            _HandleCategory(ref tot.CategoryList, Category, ContributorySalary, Gender);
            // For example, 4000 (male, category A) then 2500 (female, category A) give a master
            // total of 6500 and category A totals of 4000 male and 2500 female.
            tot.MasterTotal += Tools.Cvt2DecimalForm(ContributorySalary);
        }

        private void _HandleCategory(ref List<GenericCategoryTotalType> CategoryList, string CategoryCode, decimal ContributorySalary, int Gender)
        {
            // Categories are matched by exact code string.
            GenericCategoryTotalType total = CategoryList.Find(x => x.CategoryCode == CategoryCode);
            if (total == null)
            {
                total = new GenericCategoryTotalType();
                total.MaleTotal = Tools.Cvt2DecimalForm(0);
                total.FemaleTotal = Tools.Cvt2DecimalForm(0);
                total.CategoryCode = CategoryCode;
                _SetMaleFemaleSalary(ref total, ContributorySalary, Gender);
                CategoryList.Add(total);
                return;
            }
            _SetMaleFemaleSalary(ref total, ContributorySalary, Gender);
        }

        private void _SetMaleFemaleSalary(ref GenericCategoryTotalType CategoryTotal, decimal ContributorySalary, int Gender)
        {
            // Any Gender value other than MALE is counted in the female total.
            if (Gender == (int)PersonGenderEnum.MALE)
                CategoryTotal.MaleTotal += Tools.Cvt2DecimalForm(ContributorySalary);
            else
                CategoryTotal.FemaleTotal += Tools.Cvt2DecimalForm(ContributorySalary);
        }

        public override void DoTotals()
        {
            m_SD.Company.SalaryTotals.KTGAMCTotals = new KTGAMCTotalsType[m_KtgList.Count];

            SortList();
            int idx = 0;
            foreach (KtgTotalType totals in m_KtgList)
            {
                m_SD.Company.SalaryTotals.KTGAMCTotals[idx] = new KTGAMCTotalsType();
                m_SD.Company.SalaryTotals.KTGAMCTotals[idx].institutionIDRef = totals.InstitutionId;
                m_SD.Company.SalaryTotals.KTGAMCTotals[idx].KTGAMCMasterTotal = totals.MasterTotal;
                // Sized for all categories, including any that the IsInsured check below leaves
                // out.
                m_SD.Company.SalaryTotals.KTGAMCTotals[idx].KTGAMCCategoryTotals = new GenericCategoryTotalType[totals.CategoryList.Count];
                // Orders categories by code for the output only; the stored list keeps its
                // insertion order.
                List<GenericCategoryTotalType> categoryTotalList = totals.CategoryList.OrderBy(x => x.CategoryCode).ToList();
                int catIdx = 0;
                foreach (GenericCategoryTotalType catTot in categoryTotalList)
                {
                    // A category that fails IsInsured leaves a null slot because catIdx still
                    // advances, while its salary stays in the master total.
                    if(DataProcessingBase.IsInsured(catTot.CategoryCode))
                    {
                        m_SD.Company.SalaryTotals.KTGAMCTotals[idx].KTGAMCCategoryTotals[catIdx] = catTot;
                    }
                    catIdx++;
                }
                idx++;
            }
            
        }

        public GenericCustomerIdentificationMultiType[] DoInstitutions()
        {
            GenericCustomerIdentificationMultiType[] insarr = new GenericCustomerIdentificationMultiType[m_KtgList.Count];

            SortList();
            int idx = 0;
            foreach (KtgTotalType totals in m_KtgList)
            {
                //get deduction row
                System.Data.DataRow ded = Tools.GetDeduction(Program.ELMMain.DB, totals.DeductionCode); //there always should be only one result
                //get institution from the deduction out
                System.Data.DataRow ins = Tools.GetInstitution(Program.ELMMain.DB, Convert.ToInt32(ded["InsId"].ToString()));

                // Institution data comes from the institution row found through the deduction's
                // InsId, and the contract identity from the deduction's Policy column.
                insarr[idx] = new GenericCustomerIdentificationMultiType();
                insarr[idx].institutionID = totals.InstitutionId;
                insarr[idx].InsuranceID = ins["VersNum"].ToString();
                insarr[idx].InsuranceCompanyName =  ins["Name"].ToString();
                insarr[idx].CustomerIdentity = ins["CustomerNum"].ToString();
                insarr[idx].ContractIdentity = ded["Policy"].ToString();

                idx++;
            }
            return insarr;
        }

        public ControlsMultiType[] DoJobs()
        {
            ControlsMultiType[] jobs = new ControlsMultiType[m_KtgList.Count];

            SortList();
            int idx = 0;
            foreach (KtgTotalType totals in m_KtgList)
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
            m_KtgList.Sort(delegate(KtgTotalType x, KtgTotalType y)
            {
                return x.InstitutionId.CompareTo(y.InstitutionId);
            });
        }       
    }
}
